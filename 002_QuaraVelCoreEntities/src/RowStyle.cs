namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Row kind in an imported parts file: three heading levels, then data.
    /// </summary>
    public enum RowStyle
    {
        H1,
        H2,
        H3,
        Data
    }
}
