using System;

namespace Dravevio.LogicController
{
    /// <summary>
    /// Tells the <see cref="DataTypeCategory"/> of a <see cref="Datatype"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DataTypeCategoryAttribute : Attribute
    {
        public DataTypeCategoryAttribute(DataTypeCategory category)
        {
            Category = category;
        }

        public DataTypeCategory Category { get; private set; }
    }
}
