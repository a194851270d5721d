/*
 * One registered runtime value as seen from outside: its key, current value, type and visibility
 * flag.
 */
using System;

namespace Dravevio.LogicController.RuntimeData
{
    public class PersistableData
    {
        public string Key { get; set; }
        public object Value { get; set; }
        public Type Type { get; set; }
        public bool IsUserVisible { get; set; }
    }
}
