namespace Dravevio.LogicController
{
    /// <summary>
    /// Interface that represents a logical element (e.g. And, Or, Xor)
    /// </summary>
    public interface IElement : IId, IWithComputer
    {
        /// <summary>
        /// In ports of an element
        /// </summary>
        IInPoint[] Ins { get; }

        /// <summary>
        /// Out ports of an element
        /// </summary>
        IOutPoint[] Outs { get; }

        /// <summary>
        /// The name of the element. Is usually something like E1..En
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The context that is provided by the logic runtime
        /// </summary>
        IContext Context { get; }

        /// <summary>
        /// Binds an <see cref="IContext"/> should
        /// </summary>
        void Bind(IContext context);

        /// <summary>
        /// The internal parameters of an element
        /// </summary>
        IParameter[] Parameters { get; }
    }
}
