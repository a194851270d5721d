// Stands in for the ETS project a device belongs to, its group addresses and the com object references of its devices.
namespace Knx.Ets.Sdk.Project
{
    using System.Collections.Generic;

    using Knx.Ets.Common.Types;
    using Knx.Ets.Common.Types.Enumerations;
    using Knx.Ets.Sdk.MasterData;

    public class Project
    {
        public Project(KnxMasterData knxMasterData, GroupAddressStyle groupAddressStyle)
        {
            KnxMasterData = knxMasterData;
            GroupAddressStyle = groupAddressStyle;
        }

        public KnxMasterData KnxMasterData { get; private set; }

        public GroupAddressStyle GroupAddressStyle { get; private set; }
    }

    public class GroupAddress
    {
        public GroupAddress(Project parentProject, ushort address)
        {
            ParentProject = parentProject;
            AddressValue = new GroupAddressValue(address);
        }

        public Project ParentProject { get; private set; }

        public GroupAddressValue AddressValue { get; private set; }

        public string Name { get; set; }
    }

    public class ComObjectInstanceRef
    {
        public ComObjectInstanceRef(uint number, ObjectSize objectSize)
        {
            Number = number;
            ObjectSize = objectSize;
            DatapointTypes = new List<object>();
            GroupAddresses = new List<GroupAddress>();
        }

        public uint Number { get; private set; }

        public ObjectSize ObjectSize { get; private set; }

        public string Text { get; set; }

        public bool IsActive { get; set; }

        public bool CommunicationFlag { get; set; }

        public bool ReadFlag { get; set; }

        public bool WriteFlag { get; set; }

        public bool TransmitFlag { get; set; }

        public bool UpdateFlag { get; set; }

        public bool ReadOnInitFlag { get; set; }

        /// <summary>
        /// The group addresses linked to the com object; the first is the one it sends to.
        /// </summary>
        public IList<GroupAddress> GroupAddresses { get; private set; }

        /// <summary>
        /// The main types (<see cref="DatapointType"/>) and subtypes (<see cref="DatapointSubtype"/>) assigned to the com object.
        /// </summary>
        public IList<object> DatapointTypes { get; private set; }
    }
}
