/*
 * Creates, once in its constructor, one WebComObject for every pair of number and bit size,
 * grouped by number. Numbers start at 10000 and run for Statics.SupportedWebObjects values. All
 * returns that same list on every call, while MaxCount reports how many numbers there are, not how
 * many objects.
 */
namespace Dravevio.LogicController
{
   using System.Collections.Generic;
   using System.Linq;

   public class WebComObjectSourceProvider : IWebComObjectSourceProvider
   {
      public WebComObjectSourceProvider()
      {
         var numbers = Enumerable.Range(10000, Statics.SupportedWebObjects);

         _comObjects =
            numbers.SelectMany(number => BitSize.All.Select(bitSize => new WebComObject(bitSize, (uint)number)))
            .Cast<IComObject>()
            .ToList();
      }

      public IEnumerable<IComObject> All()
      {
         return _comObjects;
      }

      public void CommitChanges() { }

      public int MaxCount
      {
         get
         {
            return Statics.SupportedWebObjects;
         }
      }

      private readonly List<IComObject> _comObjects;
   }
}
