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
            var selection = forThis as SelectionExternalRuntimeObject;
            if (selection != null)
            {
                return new MultiSelectionDataTypePropertyProxy(selection, _propertyGridContext);
            }
            return new DataTypePropertyProxy.DataTypeValueProxy((IVisualExternalElement)forThis, _propertyGridContext);
        }

        private IValueProxy CreateOutPointValueProxy(object forThis)
        {
            var isIt = forThis as IVisualOutPoint;

            if (isIt != null && !(isIt.Element is SelectionRuntimeObject))
            {
                return new OutPointProxy.ValueProxy(isIt, _propertyGridContext);
            }
            
            return new MultiSelectionOutPointValueProxy(isIt, _propertyGridContext, (SelectionRuntimeObject)isIt.Element);
        }

        private IValueProxy CreateParameterValueProxy(object forThis)
        {
            var isIt = (IVisualParameter)forThis;
            if (isIt.Element != null)
            {
                var runtimeElement = isIt.Element.Runtime;
            }

            var parametersColor = isIt is VisualCircuityParameter<Color> || isIt is SelectionParameter;
            var selection = isIt.Element as SelectionRuntimeObject;
            if (selection != null)
            {
                if (parametersColor == false)
                {
                    return new MultiSelectionParameterValueProxy(isIt, _propertyGridContext, selection);
                }
                
                return new MultiSelectionParameterColorProxy(isIt, _propertyGridContext, selection);
            }

            return GetForParameterProxyForSingleSelect(parametersColor, isIt);
        }

        private IValueProxy GetForParameterProxyForSingleSelect(bool isColor, IVisualParameter parameter)
        {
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

        private bool IsVisualCircuitryParameter(IVisualParameter isIt)
        {
            return (
                        isIt.GetType().IsGenericType
                        && isIt.GetType().GetGenericTypeDefinition() == typeof(VisualCircuityParameter<>))
                   || (
                            isIt.GetType().IsGenericType
                            && isIt.GetType().GetGenericTypeDefinition() == typeof(VisualCircuitryEnumParameter<>))
                   || (
                            isIt.GetType().IsGenericType
                            && isIt.GetType().GetGenericTypeDefinition() == typeof(VisualCircuityParameterWithDifferentBaseType<,>));
        }

        private IValueProxy CreateInPointValueProxy(object forThis)
        {
            var isIt = forThis as IVisualInPoint;
            if (isIt != null && !(isIt.Element is SelectionRuntimeObject))
            {
                if (isIt.CurrentDataType == Datatype.Color)
                {
                    return new InPointProxy.ColorValueProxy(isIt, _propertyGridContext);
                }

                return new InPointProxy.ValueProxy(isIt, _propertyGridContext);
            }

            if (isIt.CurrentDataType == Datatype.Color)
            {
                return new MultiSelectionInPointColorProxy(isIt, _propertyGridContext, (SelectionRuntimeObject)isIt.Element);
            }

            return new MultiSelectionInPointValueProxy(isIt, _propertyGridContext, (SelectionRuntimeObject)isIt.Element);
        }
    }
}
