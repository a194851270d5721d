/*
 * Hands out communication objects from a repository built once from the provider's full list,
 * where each number has one object per bit size. Next, Use and SwitchSize each activate one size
 * variant of a number after checking or clearing its other variants, so when only these calls
 * change IsActive, a number has at most one active variant. Get returns an object without changing
 * its state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController
{
    public class ComObjectManager : IComObjectManager
    {
        private readonly ComObjectRepository _repository;

        public ComObjectManager(IComObjectSourceProvider provider)
        {
            _repository = new ComObjectRepository(provider.All());
        }

        /// <summary>
        /// Scans numbers from lowest to highest and takes the first one with no active variant of
        /// any size. For example, if 1 has an active 8-bit object and 2 has none, Next(16)
        /// activates and returns the 16-bit object of 2. The final lookup throws if that number has
        /// no object of the requested size.
        /// </summary>
        public IComObject Next(int bitSize)
        {
            for (uint number = _repository.LowestNumber; number <= _repository.HighestNumber; number++)
            {
                var comObjects = _repository.Get(number);
                if (!comObjects.Any(o => o.IsActive))
                {
                    return AsActive(_repository.Get(number, bitSize));
                }
            }

            throw new NotSupportedException("No more free com objects available");
        }

        private IComObject AsActive(IComObject comObject)
        {
            comObject.IsActive = true;
            return comObject;
        }

        public IComObject Get(uint number, int bitSize)
        {
            return _repository.Get(number, bitSize);
        }

        public IEnumerable<IComObject> Active()
        {
            return _repository.Active();
        }

        /// <summary>
        /// Unlike Next, this claims the number even if another size of it is active, by
        /// deactivating every variant first.
        /// </summary>
        public IComObject Use(uint number, int bitSize)
        {
            var comObjects = _repository.Get(number);
            comObjects.Foreach(o => o.IsActive = false);
            return AsActive(_repository.Get(number, bitSize));
        }

        /// <summary>
        /// Frees by the object's number, so the variant at newBitSize ends up the only active one.
        /// </summary>
        public IComObject SwitchSize(IComObject comObject, int newBitSize)
        {
            Free(comObject);

            return AsActive(Get(comObject.Number, newBitSize));
        }

        public void Free(IComObject comObject)
        {
            _repository.Get(comObject.Number).Foreach(o => o.IsActive = false);
        }

        /// <summary>
        /// Walks every number from LowestNumber to HighestNumber inclusive; lowest 1 and highest 3
        /// give Range(1, 3), which is 1, 2, 3.
        /// </summary>
        public void FreeAll()
        {
            Enumerable.Range((int) _repository.LowestNumber, (int)(_repository.HighestNumber - _repository.LowestNumber) + 1).Foreach(n => _repository.Get(Convert.ToUInt32(n)).Foreach(c => c.IsActive = false));
        }
    }
}
