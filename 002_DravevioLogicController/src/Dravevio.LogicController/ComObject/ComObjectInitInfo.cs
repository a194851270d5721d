namespace Dravevio.LogicController
{
    /// <summary>
    /// Everything needed to link an external element to its com object again
    /// </summary>
    public class ComObjectInitInfo
    {
        public uint Number { get; set; }

        public uint? SubTypeNumber { get; set; }

        public bool FromLoader { get; set; }

        public bool FromRestoreInfo { get; set; }

        public bool ReadOnInitFlag { get; set; }

        public bool UpdateFlag { get; set; }

        public bool? CommunicationFlag { get; set; }

        public bool? ReadFlag { get; set; }

        public bool? WriteFlag { get; set; }

        public bool? TransmitFlag { get; set; }
    }
}
