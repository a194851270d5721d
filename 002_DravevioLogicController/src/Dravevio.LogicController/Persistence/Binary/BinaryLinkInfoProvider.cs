/*
 * Reads one link record from the binary stream during construction and translates its element
 * indexes to Ids through the ElementIdMapper.
 */
using System;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Download;

namespace Dravevio.LogicController.Persistence.Binary
{
    public class BinaryLinkInfoProvider : ILinkInfoProvider
    {
        public BinaryLinkInfoProvider(IBinaryReader reader, ElementIdMapper idMapper, TypeInfoLogger logger, bool withInfoLogging)
        {
            Id = Circuitry.Id.New();

            // The record layout is fixed: a 16-bit target element index, one byte for its point,
            // then the same for the source. Reordering these reads would misparse every following
            // record.
            ToElement = idMapper.Get(reader.Read<UInt16>());
            ToIndex = reader.Read<Byte>();
            FromElement = idMapper.Get(reader.Read<UInt16>());
            FromIndex = reader.Read<Byte>();

            withInfoLogging.True(() => Dump(logger));
        }

        public void Dump(ILogger logger)
        {
            if (logger != null)
            {
                logger.Info("Link from {0}[{1}] to {2}[{3}]", FromElement, FromIndex, ToElement, ToIndex);
            }
        }
        #region ElementLinkInfoProvider properties

        public Circuitry.Id Id { get; private set; }
        public Circuitry.Id FromElement { get; private set; }
        public Circuitry.Id ToElement { get; private set; }
        public int FromIndex { get; private set; }
        public int ToIndex { get; private set; }

        #endregion
    }
}
