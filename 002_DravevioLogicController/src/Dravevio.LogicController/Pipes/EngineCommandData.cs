/*
 * Carries one engine command over a pipe as a single byte. Serialize writes the command's numeric
 * value, and Deserialize reads one byte back and refuses any value that is not a defined
 * EngineCommand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dravevio.LogicController.Pipes
{
    public class EngineCommandData : PipeData
    {
        /// <summary>
        /// Every defined EngineCommand value as a byte, built once per type load so Deserialize can
        /// check incoming bytes against it.
        /// </summary>
        private static readonly List<byte> s_validValues = Enum.GetValues(typeof(EngineCommand)).Cast<EngineCommand>().Select(e => (byte)e).ToList();

        public EngineCommandData()
        {
        }

        public static EngineCommandData FromCommand(EngineCommand command)
        {
            return new EngineCommandData { Command = command };
        }

        public EngineCommand Command
        {
            get;
            private set;
        }

        public override void Deserialize(MemoryStream data)
        {
            var reader = new BinaryReader(data);

            var commandByte = reader.ReadByte();
            // A byte outside the enum throws InvalidDataException instead of producing an
            // undefined command.
            if( !s_validValues.Contains(commandByte) )
            {
                throw new InvalidDataException(string.Format("Unsupported Command '{0}' received.", commandByte));
            }

            Command = (EngineCommand)commandByte;
        }

        public override string ToString()
        {
            return string.Format("Command '{0} [{1}]'", Command.ToString(), (byte)Command);
        }

        public override byte[] Serialize()
        {
            return new[] { (byte)Command };
        }
    }
}
