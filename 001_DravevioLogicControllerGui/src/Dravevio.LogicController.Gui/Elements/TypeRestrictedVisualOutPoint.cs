using Dravevio.LogicController.Circuitry;
using System.Linq;
using System.Collections.Generic;
using System;
using Ets.Sdk.Devices.ApplicationProgram.ComObjects;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// Output point that accepts links only for a fixed set of datatypes given at construction.
    /// CanBeLinkedWithDatatype tests membership in that set, and AllowedDatatypes returns the same
    /// array.
    /// </summary>
    public class TypeRestrictedVisualOutPoint : VisualOutPoint
    {
        private readonly Datatype[] _allowedTypes;

        public TypeRestrictedVisualOutPoint(IOutPoint outPoint, string name, string shortName, IVisualRuntimeElement parent = null, params Datatype[] allowedTypes)
            : base(outPoint, name, shortName, parent)
        {
           // When no types are passed, params yields an empty array, so every datatype is refused.
           _allowedTypes = allowedTypes;
        }

        public override bool CanBeLinkedWithDatatype(Datatype thisType)
        {
            return _allowedTypes.Contains(thisType);
        }

        public override IEnumerable<Datatype> AllowedDatatypes
        {
            get { return _allowedTypes; }
        }
    }
}
