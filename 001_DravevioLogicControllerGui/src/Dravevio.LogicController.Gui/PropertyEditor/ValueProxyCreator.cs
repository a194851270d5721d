/*
 * Picks the value proxy class for an object shown in the property grid. Create tests for in-point,
 * parameter, out-point and external element in that order, so an object matching several
 * interfaces gets the first match, and anything else gets null. Each branch then separates single
 * elements from multi-selections, meaning the owning element is a SelectionRuntimeObject. For
 * in-points and parameters it further separates colour values from other values. Every proxy
 * receives the same property grid context.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.ValueConverter;
    using SelectionParameter = Dravevio.LogicController.Gui.PropertyEditor.SelectionRuntimeObject.MultiSelectParameterWrapper<Dravevio.LogicController.ValueConverter.Color>;

    public class ValueProxyCreator : IValueProxyCreator
    {
        private readonly IPropertyGridContext _propertyGridContext;

        public ValueProxyCreator(IPropertyGridContext propertyGridContext)
        {
            _propertyGridContext = propertyGridContext;
        }

        public IValueProxy Create(object forThis)
        {
            if (forThis is IVisualInPoint)
            {
                return CreateInPointValueProxy(forThis);
            }

            if (forThis is IVisualParameter)
            {
                return CreateParameterValueProxy(forThis);
            }

            if (forThis is IVisualOutPoint)
            {
                return CreateOutPointValueProxy(forThis);
            }

            if (forThis is IVisualExternalElement)
            {
                return CreateDataPointSupTypeProxy(forThis);
            }

            return null;
        }

        private IValueProxy CreateDataPointSupTypeProxy(object forThis)
        {
            // A selection of external elements gets the multi-selection proxy; any other external
            // element gets the single datatype proxy, and the cast holds because Create has
            // already checked the interface.
            var selection = forThis as SelectionExternalRuntimeObject;
            if (selection != null)
            {
                return new MultiSelectionDataTypePropertyProxy(selection, _propertyGridContext);
            }
            return new DataTypePropertyProxy.DataTypeValueProxy((IVisualExternalElement)forThis, _propertyGridContext);
        }

        private IValueProxy CreateOutPointValueProxy(object forThis)
        {
            var outPoint = forThis as IVisualOutPoint;

            // Out-points owned by a SelectionRuntimeObject fall through to the multi-selection
            // proxy, which receives that selection cast from the element.
            if (outPoint != null && !(outPoint.Element is SelectionRuntimeObject))
            {
                return new OutPointProxy.ValueProxy(outPoint, _propertyGridContext);
            }
            
            return new MultiSelectionOutPointValueProxy(outPoint, _propertyGridContext, (SelectionRuntimeObject)outPoint.Element);
        }

        private IValueProxy CreateParameterValueProxy(object forThis)
        {
            var parameter = (IVisualParameter)forThis;
            if (parameter.Element != null)
            {
                var runtimeElement = parameter.Element.Runtime;
            }

            // A parameter counts as colour if it is a circuitry parameter of Color or the Color
            // multi-select wrapper.
            var parametersColor = parameter is VisualCircuityParameter<Color> || parameter is SelectionParameter;
            var selection = parameter.Element as SelectionRuntimeObject;
            // In a selection, colour parameters get the colour proxy and all others get the plain
            // multi-selection value proxy.
            if (selection != null)
            {
                if (parametersColor == false)
                {
                    return new MultiSelectionParameterValueProxy(parameter, _propertyGridContext, selection);
                }
                
                return new MultiSelectionParameterColorProxy(parameter, _propertyGridContext, selection);
            }

            return GetForParameterProxyForSingleSelect(parametersColor, parameter);
        }

        private IValueProxy GetForParameterProxyForSingleSelect(bool isColor, IVisualParameter parameter)
        {
            // Order matters: a VisualCircuityParameter<Color> is caught by the colour test before
            // the circuitry test. Circuitry parameters are split by the current Value, so one
            // holding a Time gets the time proxy.
            if (isColor)
            {
                return new ParameterProxy.ColorParameterValueProxy(parameter, _propertyGridContext);
            }
            else if (this.IsVisualCircuitryParameter(parameter))
            {
                if (parameter.Value is Time)
                {
                    return new ParameterProxy.VisualCircuitryTimeParameterProxy(parameter, _propertyGridContext);
                }
                else
                {
                    return new ParameterProxy.VisualCircuitryParameterProxy(parameter, _propertyGridContext);
                }
            }

            return new ParameterProxy.ParameterValueProxy(parameter, _propertyGridContext);
        }

        /// <summary>
        /// The test compares the open generic definition of the runtime type, so any closed form
        /// matches. A non-generic subclass of these types does not match, because GetType returns
        /// the subclass.
        /// </summary>
        private bool IsVisualCircuitryParameter(IVisualParameter parameter)
        {
            return (
                        parameter.GetType().IsGenericType
                        && parameter.GetType().GetGenericTypeDefinition() == typeof(VisualCircuityParameter<>))
                   || (
                            parameter.GetType().IsGenericType
                            && parameter.GetType().GetGenericTypeDefinition() == typeof(VisualCircuitryEnumParameter<>))
                   || (
                            parameter.GetType().IsGenericType
                            && parameter.GetType().GetGenericTypeDefinition() == typeof(VisualCircuityParameterWithDifferentBaseType<,>));
        }

        private IValueProxy CreateInPointValueProxy(object forThis)
        {
            var inPoint = forThis as IVisualInPoint;
            if (inPoint != null && !(inPoint.Element is SelectionRuntimeObject))
            {
                // The colour choice follows the in-point's current datatype.
                if (inPoint.CurrentDataType == Datatype.Color)
                {
                    return new InPointProxy.ColorValueProxy(inPoint, _propertyGridContext);
                }

                return new InPointProxy.ValueProxy(inPoint, _propertyGridContext);
            }

            // Multi-selection in-points use the same colour split, with the selection taken from
            // the in-point's element.
            if (inPoint.CurrentDataType == Datatype.Color)
            {
                return new MultiSelectionInPointColorProxy(inPoint, _propertyGridContext, (SelectionRuntimeObject)inPoint.Element);
            }

            return new MultiSelectionInPointValueProxy(inPoint, _propertyGridContext, (SelectionRuntimeObject)inPoint.Element);
        }
    }
}
