/*
 * Builds live circuit elements from element info providers. The element class is found by type
 * name, and constructor arguments are built from the provider. A cached constructor is invoked and
 * the element is bound to the context. Then the template, com object link, markers, connection
 * point state and parameter values are applied. Every stored id passes through the IdMapping
 * before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Persistence
{
    public class ElementCreator
    {
        private readonly IContext _context;

        private readonly bool _assignNewComObjects;
        private readonly bool _fromLoader;
        private readonly IdMapping _idMapping;
        /// <summary>
        /// Constructors are cached per concrete type on first use, which assumes later calls for
        /// that type pass arguments of the same runtime types.
        /// </summary>
        private readonly Dictionary<Type, ConstructorInfo> _ctorCache = new Dictionary<Type, ConstructorInfo>(100);
        private readonly Dictionary<String, Type> _creatorCache;

        public ElementCreator(IContext context, bool assignNewComObjects, IdMapping idMapping)
        {
            _context = context;
            _assignNewComObjects = assignNewComObjects;
            _idMapping = idMapping;
            _fromLoader = LoadScope.Current.FromLoader;
            // Element types are keyed by the same name conversion that BinaryElementInfoProvider
            // applies to TypeName, so the keys match. Two types with the same converted name would
            // make ToDictionary throw.
            _creatorCache = (from type in Assembly.GetExecutingAssembly().GetTypes()
                             where typeof(IElement).IsAssignableFrom(type)
                             select type).ToDictionary(type => type.GetNameWithoutGenericAppendix(), type => type);
            // A null idMapping is replaced by a new IdMapping over the context's repository.
            _idMapping = idMapping ?? new IdMapping(context.Repository);
        }

        public IElement CreatElement(IElementInfoProvider infoProvider, Dictionary<Id, IElementTemplate> templates)
        {
            // An unknown type name throws KeyNotFoundException from the dictionary indexer.
            var elementType = _creatorCache[infoProvider.TypeName];

            // MakeConstructorParameters may replace elementType with the type MakeType builds from
            // the provider's datatype. The constructor must then be looked up on that replaced
            // type.
            var ctorParameters = MakeConstructorParameters(ref elementType, infoProvider);
            var ctor = GetConstructor(elementType, ctorParameters);

            var element = (IElement)ctor.Invoke(ctorParameters.ToArray());
            element.Bind(_context);

            var composite = element as IComposite;
            if (composite != null)
            {
                // Template id mappings are passed only when the provider's id equals the
                // composite's id, otherwise null.
                composite.SetTemplate(templates[infoProvider.TemplateId], _context.DatapointProvider, infoProvider.Id == composite.Id ? infoProvider.TemplateIdMappings : null);
            }

            LinkToComObject(element as IExternalElement, infoProvider);
            AddMarker(element, infoProvider);

            var inPoints = element.Ins.Cast<IConnectionPoint>().ToArray();
            var outPoints = element.Outs.Cast<IConnectionPoint>().ToArray();

            // Points are matched by position index, so an index outside the element's points
            // throws.
            infoProvider.Ins.Foreach(pointInfoProvider => SetConnectionPoint(inPoints, pointInfoProvider));
            infoProvider.Outs.Foreach(pointInfoProvider => SetConnectionPoint(outPoints, pointInfoProvider));
            // Each stored value is converted to the runtime type of that parameter's default
            // value. For example, an int stored for a parameter whose default is a bool arrives as
            // a bool.
            infoProvider.Parameters.Foreach(provider => { element.Parameters[provider.Index].Value = provider.GetValue(element.Parameters[provider.Index].DefaultValue.GetType()); });

            return element;
        }

        private void SetConnectionPoint(IConnectionPoint[] points, IElementConnectionPointInfoProvider pointInfoProvider)
        {
            var point = points[pointInfoProvider.Index];

            // The stored point id is replaced by its mapped id.
            point.Id = _idMapping.GetFor(pointInfoProvider.Id);
            point.IsVisible = pointInfoProvider.IsVisible;
            point.IsInverted = pointInfoProvider.IsInverted;

            var value = pointInfoProvider.Value;

            if (value != null)
            {
                point.Value = value;
            }

            // The stored datatype string is parsed back into a type and subtype, and these become
            // the point's current type.
            var info = DataTypeInfo.ForNumberString(pointInfoProvider.DataType, type => _context.DatapointTypeManager.GetFor(type.AsDataType()));
            _context.DatapointTypeManager.UpdateCurrentType(point, info.Type, info.Subtype);
        }

        private void AddMarker(IElement element, IElementInfoProvider infoProvider)
        {
            // An in marker takes only the first marker id, while an out marker receives every one.
            if (infoProvider.MarkerIds.Any())
            {
                if (element is InMarkerElement)
                {
                    var inMarker = element as InMarkerElement;
                    inMarker.OutMarkerId = infoProvider.MarkerIds.Any() ? _idMapping.GetFor(infoProvider.MarkerIds.First()) : Id.Undefined();
                }
                else if (element is OutMarkerElement)
                {
                    var outMarker = element as OutMarkerElement;
                    infoProvider.MarkerIds.Foreach(id => outMarker.InMarkersIds.Add(_idMapping.GetFor(id)));
                }
            }
        }
        private void LinkToComObject(IExternalElement externalElement, IElementInfoProvider infoProvider)
        {
            // In assign-new mode a fresh com object is created and only the subtype and flags are
            // copied. Otherwise the element is initialised with the stored number. A null
            // ReadGroupAddress sets both flags to false. Without a stored number, an
            // IFakeExternalEelement still gets an empty init info.
            if (externalElement != null && infoProvider.ComObjectNumber != null)
            {
                if (_assignNewComObjects)
                {
                    externalElement.LinkToNewComObject();
                    If.Has(infoProvider.SubtypeNumber.HasValue, () => externalElement.ComObject.DatapointSubtype = externalElement.ComObject.DatapointType.GetSubType(infoProvider.SubtypeNumber.Value));
                    externalElement.ComObject.ReadOnInitFlag = infoProvider.ReadGroupAddress ?? false;
                    externalElement.ComObject.UpdateFlag = infoProvider.ReadGroupAddress ?? false;
                }
                else
                {
                    externalElement.InitWithComObject(new ComObjectInitInfo
                        {
                            Number = infoProvider.ComObjectNumber.Value,
                            SubTypeNumber = infoProvider.SubtypeNumber,
                            FromLoader = _fromLoader,
                            ReadOnInitFlag = infoProvider.ReadGroupAddress ?? false,
                            UpdateFlag = infoProvider.ReadGroupAddress ?? false
                        });
                }
            }
            else if (externalElement is IFakeExternalEelement)
            {
                (externalElement as IFakeExternalEelement).InitWithComObject(new ComObjectInitInfo());
            }
        }

        private ConstructorInfo GetConstructor(Type type, IList<object> ctorParameters)
        {
            ConstructorInfo ctor;
            if (!_ctorCache.TryGetValue(type, out ctor))
            {
                // The constructor is chosen by the exact runtime types of the arguments: (string,
                // Id), plus the datatype for IWithDatatype elements.
                ctor = type.GetConstructor(ctorParameters.Select(p => p.GetType()).ToArray());
                _ctorCache.Add(type, ctor);
            }
            return ctor;
        }

        private IList<object> MakeConstructorParameters(ref Type elementType, IElementInfoProvider infoProvider)
        {
            // The name and the mapped id are always the first two constructor arguments.
            var ctorParameters = new List<object> { infoProvider.Name, _idMapping.GetFor(infoProvider.Id) };

            if (typeof(IWithDatatype).IsAssignableFrom(elementType))
            {
                ctorParameters.Add(infoProvider.DataType);
                elementType = elementType.MakeType(infoProvider.DataType);
            }
            return ctorParameters;
        }
    }
}
