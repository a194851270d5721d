namespace Dravevio.LogicController.Gui.Plugin
{
    /// <summary>
    /// Values are set only by the constructor and cannot change afterwards.
    /// </summary>
    public class GroupAddress : IGroupAddress
    {
        public GroupAddress(string name, string address, bool isSending)
        {
            Address = address;
            IsSending = isSending;
            Name = name;
        }

        /// <summary>
        /// The address of the group
        /// </summary>
        public string Address
        {
            get;
            private set;
        }

        /// <summary>
        /// Is the group adress sending
        /// </summary>
        public bool IsSending
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }
    }
}
