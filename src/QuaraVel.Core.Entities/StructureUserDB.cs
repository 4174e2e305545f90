using System.Collections.Generic;

namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Объект пользовательской базы данных
    /// </summary>
    public class StructureUserDB
    {
        /// <summary>
        /// Наименование объекта
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Номер папки в которую помещается объект в окне пользовательской базы данных
        /// </summary>
        public int FolderId { get; set; }

        /// <summary>
        /// Локальное имя объекта для проверки на дубликаты для одного типа объектов
        /// </summary>
        public string ObjectType { get; set; }

        /// <summary>
        /// Служебный тег. Имя блока для выделения объекта на схеме
        /// </summary>
        public string BlockName { get; set; }

        /// <summary>
        /// Значение указанное вместо пиктограммы для пользовательских объектов, но принимающее значения условных знаков из библиотеки
        /// </summary>
        public string SchemeSymbol { get; set; } = "defaultBlock";

        /// <summary>
        /// Служебный тег. Значение переопределения примечания из пользовательской базы данных
        /// </summary>
        public string DescriptionUserValue { get; set; }

        /// <summary>
        /// Служебный тег. Значение переопределения проекта из пользовательской базы данных
        /// </summary>
        public string ProjectUserValue { get; set; }

        /// <summary>
        /// Служебный тег. Значение переопределения чертежа из пользовательской базы данных
        /// </summary>
        public string DrawingUserValue { get; set; }

        /// <summary>
        /// Служебный тег. Для примечания из пользовательской базы данных. Переопределить таблицу с примечаниями библиотеки или нет 
        /// </summary>
        public bool OverrideDescription { get; set; }

        /// <summary>
        /// Служебный тег . Для чертежа из пользовательской базы данных. Переопределить старые значения чертежа в таблице библиотеки чертежей или нет 
        /// </summary>
        public bool OverrideDrawing { get; set; }

        /// <summary>
        /// Служебный тег. Для проекта из пользовательской базы данных. Переопределить старые значения проекта в таблице библиотеки чертежей или нет 
        /// </summary>
        public bool OverrideProject { get; set; }

        /// <summary>
        /// Коллекция деталей пользовательского объекта
        /// </summary>
        public List<PartUserDB> Parts { get; set; }

        /// <summary>
        /// Коллекция работ пользовательского объекта
        /// </summary>
        public List<WorkUserDB> Works { get; set; }

        /// <summary>
        /// Конструктор нового объекта для пользовательской базы данных
        /// </summary>
        public StructureUserDB()
        {
            // Both lists start empty rather than null, so a new object can take parts and works at
            // once; the setters can still replace them with null.
            Parts = new List<PartUserDB>();
            // Works is kept separate from Parts and starts empty the same way. Name, ObjectType,
            // BlockName and the user override values stay null until assigned, and the three
            // Override flags start false. Only SchemeSymbol gets a non-null starting value, from
            // its property initializer.
            Works = new List<WorkUserDB>();
        }
    }
}
