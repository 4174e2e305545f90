/*
 * Shows the UserPartsViewModel in a dialog, but only after confirming that the user database file
 * named in the preferences can be written. The injected repositories, factory and mapper are
 * stored unchanged and passed to a new view model on each Run, which the dialog service then
 * displays. When the file is not writable, a warning box is shown and no view model is built.
 */
using QuaraVel.Application.Plugin;
using QuaraVel.Application.Services;
using QuaraVel.Application.UserInterface;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using QuaraVel.Infrastructure.DataAccess.UserDbRepos;
using QuaraVel.Infrastructure.FileIO;
using QuaraVel.Resources;
using System.Windows;
using PartRepository = QuaraVel.Infrastructure.DataAccess.UserDbRepos.PartRepository;

namespace QuaraVel.Application.Plugin;

public class EditUserDBCommand : IEditUserDBCommand
{
    private readonly IPreferencesRepository preferencesRepository;
    private readonly HeadingRepository headingRepository;
    private readonly PartFactory partFactory;
    private readonly SupplierRepository supplierRepository;
    private readonly UnitRepository unitRepository;
    /// <summary>
    /// Fully qualified because the PartRepository alias above binds that short name to the user
    /// database repository.
    /// </summary>
    private readonly QuaraVel.Infrastructure.DataAccess.MainDbRepos.PartRepository mainPartRepository;
    private readonly PartRepository userPartRepository;
    private readonly IDialogService dialogService;
    private readonly IMapper mapper;

    public EditUserDBCommand(
        IPreferencesRepository preferencesRepository, 
        HeadingRepository headingRepository,
        PartFactory partFactory, 
        SupplierRepository supplierRepository, 
        UnitRepository unitRepository,
        QuaraVel.Infrastructure.DataAccess.MainDbRepos.PartRepository mainpartRepository,
        PartRepository userPartRepository, 
        IDialogService dialogService, 
        IMapper mapper)
    {
        this.preferencesRepository = preferencesRepository;
        this.headingRepository = headingRepository;
        this.partFactory = partFactory;
        this.supplierRepository = supplierRepository;
        this.unitRepository = unitRepository;
        this.mainPartRepository = mainpartRepository;
        this.userPartRepository = userPartRepository;
        this.dialogService = dialogService;
        this.mapper = mapper;
    }

    public void Run()
    {
        // Preferences are read on every Run, so a changed UserDBFile path is checked without
        // recreating the command.
        bool canWrite = IOHelper.CanWrite(preferencesRepository.GetPreferences().UserDBFile);
        if (!canWrite)
        {
            // The caption is empty and the message text comes from the resource strings.
            MessageBox.Show(Res_Strings.fileAccessDenied, "", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        // A fresh view model is built each time, so no dialog state carries over between runs.
        var viewModel = new UserPartsViewModel(preferencesRepository, unitRepository, headingRepository, partFactory, mainPartRepository, userPartRepository, supplierRepository, mapper);
        dialogService.ShowDialog(viewModel);
    }
}
