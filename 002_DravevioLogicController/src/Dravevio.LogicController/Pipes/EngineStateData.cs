/*
 * Pipe payloads for engine status: EngineStateData sends the engine State as one byte, and
 * PowerStateData sends a power flag as one boolean byte. On the receiving side both are built with
 * the parameterless constructor and then filled by Deserialize; on the sending side they come from
 * a factory method or a value constructor.
 */
using System.IO;

namespace Dravevio.LogicController.Pipes
{
    public class EngineStateData : PipeData
    {
        public static EngineStateData FromState(State state)
        {
            return new EngineStateData { State = state };
        }

        public State State
        {
            get;
            private set;
        }

        public override void Deserialize(MemoryStream data)
        {
            var stateByte = (byte)data.ReadByte();

            State = (State)stateByte;
        }

        public override string ToString()
        {
            return string.Format("State '{0} [{1}]'", State, (byte)State);
        }

        public override byte[] Serialize()
        {
            return new[] { (byte)State };
        }
    }

    public class PowerStateData : PipeData
    {
        private bool _state;

        public PowerStateData(bool state)
        {
            _state = state;
        }

        public PowerStateData()
        {
        }

        /// <summary>
        /// True when the transported flag is false, so a PowerStateData built with false reports a
        /// power-down.
        /// </summary>
        public bool IsPowerDown { get { return !_state; } }

        public override void Deserialize(MemoryStream data)
        {
            var reader = new BinaryReader(data);
            _state = reader.ReadBoolean();
        }

        public override byte[] Serialize()
        {
            // BitConverter writes a bool as a single byte, matching the one byte that ReadBoolean
            // consumes in Deserialize.
            return System.BitConverter.GetBytes(_state);
        }
    }
}
