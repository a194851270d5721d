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
    }

    public class ComObjectInstanceRef
    {
        public ComObjectInstanceRef()
        {
            DatapointTypes = new List<object>();
        }

        /// <summary>
        /// The main types (<see cref="DatapointType"/>) and subtypes (<see cref="DatapointSubtype"/>) assigned to the com object.
        /// </summary>
        public IList<object> DatapointTypes { get; private set; }
    }
}
