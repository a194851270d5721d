/*
 * Attributes that put a property into a named category of the property grid, each passing one
 * fixed name to CategoryAttribute; properties whose attributes carry the same name are grouped
 * under that heading.
 */
using System.ComponentModel;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    /// <summary>
    /// The categories that the property grid groups the properties of an object in.
    /// </summary>
    public class CommonPropertiesCategoryAttribute : CategoryAttribute
    {
        public CommonPropertiesCategoryAttribute() : base("Common")
        {
        }
    }

    public class ParametersCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// ValueProxyDescriptor gives each of its generated fields this attribute, so all points or
        /// parameters of an element share one group.
        /// </summary>
        public ParametersCategoryAttribute() : base("Parameters")
        {
        }
    }

    public class MetaInfoCategoryAttribute : CategoryAttribute
    {
        public MetaInfoCategoryAttribute() : base("Meta information")
        {
        }
    }

    public class DataSubTypesCategoryAttribute : CategoryAttribute
    {
        public DataSubTypesCategoryAttribute() : base("Datapoint type")
        {
        }
    }

    public class GroupAddressCategoryAttribute : CategoryAttribute
    {
        public GroupAddressCategoryAttribute() : base("Group addresses")
        {
        }
    }
}
