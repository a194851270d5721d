namespace Dravevio.LogicController.RuntimeData
{
    /// <summary>
    /// Detects a change of a flag from one call to the next
    /// </summary>
    public class Toggle
    {
        /// <summary>
        /// Starts false, so a first call with true counts as a change.
        /// </summary>
        private bool _last;

        /// <summary>
        /// Remembers the flag; true if it differs from the one of the last call
        /// </summary>
        public bool Trigger(bool flag)
        {
            var toggled = WouldToggle(flag);
            _last = flag;
            return toggled;
        }

        /// <summary>
        /// Same test as Trigger, but the flag is not remembered.
        /// </summary>
        public bool WouldToggle(bool flag)
        {
            return flag != _last;
        }
    }
}
