/*
 * Keeps a per-connection-point record of the datapoint type currently in use, backed by a lookup
 * of all types the provider supplies, keyed by their Number. UpdateCurrentType, Remove and
 * RemoveFor maintain the cache, and GetCurrentFor reads it, falling back to the point's declared
 * DataType when nothing was stored for that point. The type table is built once in the
 * constructor, so types the provider offers later are not seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController
{
    public class DatapointTypeManager
    {
        private readonly IDatapointProvider _provider;
        /// <summary>
        /// Holds the types set through UpdateCurrentType; a point absent here reports its declared
        /// type instead.
        /// </summary>
        private readonly Dictionary<IConnectionPoint, DataTypeInfo> _cache = new Dictionary<IConnectionPoint, DataTypeInfo>(200);
        private readonly Dictionary<uint, IDatapointType> _types;

        public IDatapointProvider DatapointProvider => _provider;

        public DatapointTypeManager(IDatapointProvider provider)
        {
            _provider = provider;
            if (provider != null)
            {
                // ToDictionary throws if two types share a Number. With a null provider the table
                // stays null, so both GetFor overloads need a provider.
                _types = provider.All().ToDictionary(type => type.Number);
            }
        }

        public void UpdateCurrentType(IConnectionPoint point, IDatapointType type, IDatapointSubtype subtype)
        {
            if (_cache.ContainsKey(point))
            {
                _cache[point] = DataTypeInfo.For(type, subtype);
            }else
            {
                _cache.Add(point, DataTypeInfo.For(type, subtype));
            }
        }

        public void UpdateCurrentType(IConnectionPoint point, DataTypeInfo update)
        {
            if (_cache.ContainsKey(point))
            {
                _cache[point] = update;
            }
            else
            {
                _cache.Add(point, update);
            }
        }

        public void RemoveFor(IElement element)
        {
            element.Ins.Foreach(Remove);
            element.Outs.Foreach(Remove);
        }

        public void Remove(IConnectionPoint point)
        {
            _cache.Remove(point);
        }

        /// <summary>
        /// Casts the enum to uint, so it finds the same entry as GetFor(uint) for that number;
        /// unknown numbers yield null.
        /// </summary>
        public IDatapointType GetFor(Datatype type)
        {
            IDatapointType underTest;
            if (!_types.TryGetValue((uint)type, out underTest))
            {
                return null;
            }

            return underTest;
        }

        public IDatapointType GetFor(uint number)
        {
            IDatapointType underTest;
            if (!_types.TryGetValue(number, out underTest))
            {
                return null;
            }

            return underTest;
        }

        public DataTypeInfo GetCurrentFor(IConnectionPoint point)
        {
            if(point == null)
            {
                throw new NotSupportedException("no runtime point specified");
            }

            DataTypeInfo current;
            if (!_cache.TryGetValue(point, out current))
            {
                // The fallback is built fresh on each call with a null subtype and is not stored
                // in the cache.
                return DataTypeInfo.For(GetFor(point.DataType), null);
            }
            return current;
        }
    }
}
