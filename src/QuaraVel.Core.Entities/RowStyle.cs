namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Row kind in an imported parts file and in the bills of materials and works: three heading
    /// levels, then data. The reports name the same levels Header/Root (first), Group/BoldRoot
    /// (second), NonePricedWithCode/BoldItem (third) and Leaf (data).
    /// </summary>
    public enum RowStyle
    {
        H1,
        H2,
        H3,
        Data,
        Header = H1,
        Root = H1,
        Group = H2,
        BoldRoot = H2,
        NonePricedWithCode = H3,
        BoldItem = H3,
        Leaf = Data
    }
}
