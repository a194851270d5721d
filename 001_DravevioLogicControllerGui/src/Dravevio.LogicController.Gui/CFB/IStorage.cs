using System.Collections.Generic;
using System.IO;

namespace Dravevio.LogicController.Gui.CFB
{
    /// <summary>
    /// A store of items, each read and written as a stream under its id.
    /// </summary>
    public interface IStorage
    {
        IEnumerable<IStoreItem> Items { get; }

        IStoreItem AddNew(string id);

        void Delete(string id);

        IStoreItem Update(string id);
    }

    /// <summary>
    /// The callers shown dispose every stream they open.
    /// </summary>
    public interface IStoreItem
    {
        string Id { get; }

        Stream OpenRead();

        Stream OpenWrite();
    }
}
