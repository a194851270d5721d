/*
 * Abstract pipe message that serializes to bytes and deserializes from a MemoryStream.
 */
using System.IO;

namespace Dravevio.LogicController.Pipes {
    public abstract class PipeData {
        public abstract void Deserialize(MemoryStream data);
        public abstract byte[] Serialize();
    }
}
