/*
 * Finds a visual element of type T by exact name match through the repository's predicate-based
 * Get.
 */
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Extensions
{
    public static class ObjectRepositoryExtensions
    {
        public static T GetVisualByName<T>(this IObjectRepository @this, string name) where T : Elements.IVisualElement
        {
            return @this.Get<T>(element => element.Name == name);
        }
    }
}
