/*
 * Keeps composite function blocks as one .cfb file each in a single directory, which the
 * constructor creates if it is absent. The file name without its extension serves as the item Id.
 * AddNew, Update and Delete therefore all map an id to the same path, and listing returns whatever
 * .cfb files currently exist.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dravevio.LogicController.Gui.Extensions;

namespace Dravevio.LogicController.Gui.CFB
{
    public class CompositeFunctionBlockFileStorage : IStorage
    {
        private const string FileExtension = ".cfb";

        private readonly DirectoryInfo _rootPath;

        public CompositeFunctionBlockFileStorage(string rootPath)
        {
            _rootPath = new DirectoryInfo(rootPath);
            if (!_rootPath.Exists)
            {
                _rootPath.Create();
            }
        }

        public IEnumerable<IStoreItem> Items
        {
            get
            {
                _rootPath.Refresh();
                return _rootPath.GetFiles("*" + FileExtension).Select(info => new CompositeFunctionBlockFileStoreItem(info));
            }
        }

        private string MakeFile(string id)
        {
            return Path.Combine(_rootPath.FullName, id + FileExtension);
        }
        
        public IStoreItem AddNew(string id)
        {
            return Update(id);
        }

        public void Delete(string id)
        {
            new FileInfo(MakeFile(id)).SmartDelete();
        }

        /// <summary>
        /// No file is touched here; the item only points at the path. AddNew and Update therefore
        /// behave the same, and the file appears once OpenWrite is called.
        /// </summary>
        public IStoreItem Update(string id)
        {
            var fileInfo = new FileInfo(MakeFile(id));
            return new CompositeFunctionBlockFileStoreItem(fileInfo);
        }
    }

    public class CompositeFunctionBlockFileStoreItem : IStoreItem
    {
        private readonly FileInfo _file;

        public CompositeFunctionBlockFileStoreItem(FileInfo file)
        {
            _file = file;
        }

        public string Id
        {
            get { return Path.GetFileNameWithoutExtension(_file.Name); }
        }

        public Stream OpenRead()
        {
            return _file.OpenRead();
        }
        
        public Stream OpenWrite()
        {
            // FileMode.Create truncates an existing file, so every write replaces the whole block
            // rather than appending to it.
            return new FileStream(_file.FullName, FileMode.Create, FileAccess.Write);
        }
    }
}
