using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using QuaraVel.Resources;
using QuaraVel.Application.UserInterface.Components;

namespace QuaraVel.Application.UserInterface
{
    public partial class AboutForm : Form
    {
        private readonly AboutViewModel viewModel;

        public AboutForm(AboutViewModel viewModel)
        {
            this.InitializeComponent();
            this.viewModel = viewModel;
        }

        private void Form0_AboutBox_Load(object sender, EventArgs e)
        {
            // Two spaces separate the parts, e.g. product P, version 1.0 and CAD name C give "P
            // v1.0  C".
            labelProductName.Text = string.Format("{0}  v{1}  {2}", viewModel.AssemblyProduct,
                viewModel.AssemblyVersion, viewModel.CadName);

            labelName.Text = viewModel.AssemblyCopyright;
        }

        private void LinkLep10_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            linkLep10.LinkVisited = true;
            Process.Start(linkLep10.Text);
        }

        private void LinkMail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            linkMail.LinkVisited = true;
            Process.Start(string.Format("mailto:{0}?subject={1} {2}", 
                linkMail.Text, viewModel.AssemblyProduct, viewModel.AssemblyVersion));
        }
    }
}
