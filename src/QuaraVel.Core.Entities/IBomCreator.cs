using System.Collections.Generic;

namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Создает спецификацию (BOM) из данных о заполненных полюсах
    /// </summary>
    public interface IBomCreator
    {
        /// <summary>
        /// Builds BOM rows from drawing objects, optionally grouped by headings.
        /// </summary>
        List<BomRowDTO> CreateBillOfMaterials(List<IQuaraVelCadObject> dwgObjects, bool groupByHeadings);

        string BomAsPlainText(StructureCadModel structure);
    }
}
