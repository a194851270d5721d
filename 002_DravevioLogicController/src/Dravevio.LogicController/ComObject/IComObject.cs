using System.Collections.Generic;

namespace Dravevio.LogicController
{
    /// <summary>
    /// Representation of a KNX communication object adapted from the KNX specification
    /// </summary>
    public interface IComObject
    {
        /// <summary>
        /// Bit length of the ComObject
        /// </summary>
        int SizeInBit { get; }

        /// <summary>
        /// The KNX number that identifies the com object.
        /// </summary>
        uint Number { get; }

        /// <summary>
        /// The <see cref="IDatapointType"/> of the com object. Depends on the assigned ga objects.
        /// </summary>
        IDatapointType DatapointType { get; set; }

        /// <summary>
        /// The <see cref="IDatapointSubtype"/> of the com object. Depends on the assigned ga objects.
        /// </summary>
        IDatapointSubtype DatapointSubtype { get; set; }

        /// <summary>
        /// Value of the com object which is currently valid.
        /// </summary>
        Value Value { get; }

        /// <summary>
        /// Reason why the com object has validation problems.
        /// </summary>
        IDatapointTypeFault DatapointTypeFault { get; }

        /// <summary>
        /// Descriptive name of the com object
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Enumeration of all ga objects assigned to the com object.
        /// </summary>
        IEnumerable<IGroupAddress> GroupAddresses { get; }

        /// <summary>
        /// Sets all temporary values to real values
        /// </summary>
        void CommitChanges();

        /// <summary>
        /// Indicates whether the com object is used inside the current logic.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Sets the value that shall be sent over knx
        /// </summary>
        /// <param name="value">The new value that shall be sent over knx</param>
        void SendNewValue(Value value);

        /// <summary>
        /// Returns true if a new value is avaible. After retrieving the new value, is gets automatically resettet to false by the engine.
        /// </summary>
        bool NewValuePopulated { get; set; }

        /// <summary>
        /// Sets the last received value from knx
        /// </summary>
        /// <param name="value">The new knx value</param>
        void PopulateNewValue(Value value);

        /// <summary>
        /// Differs from PopulateNewValue, which sets the last value received from knx, and
        /// SendNewValue, which sets a value to be sent over knx. Choose between the three by where
        /// the value comes from.
        /// </summary>
        void RestoreValue(Value value);

        /// <summary>
        /// Takes no argument and returns nothing, so any outcome has to be read from the com
        /// object's members after the call.
        /// </summary>
        void TriggerRequestValue();

        ///<summary>
        /// Inits the datapointtype and datapointsubtype of the com object.
        ///</summary>
        ///<param name="datapointType">The datapointtype that the com object shall use.</param>        
        ///<param name="subtypeNumber">The subtype number that the com object shall use.</param>
        ///<param name="fromLoader">is it called from the loader (decides about if the com object should be set because it was empty before)</param>
        void InitDatapointType(IDatapointType datapointType, uint? subtypeNumber, bool fromLoader = false);

        /// <summary>
        /// Gathers information to reconstruct the com object
        /// </summary>
        /// <returns>A <see cref="ComObjectInitInfo"/> that contains everything needed to reconstruct the com object</returns>
        ComObjectInitInfo GetRestoreInfo();


        /// <summary>
        /// Indicates whether the com object sends its value on bus activate.
        /// </summary>
        bool ReadOnInitFlag { get; set; }

        /// <summary>
        /// Indicates whether the com object is allowed to write its value.
        /// </summary>
        bool WriteFlag { get; set; }

        /// <summary>
        /// Indicates whether the com object is allowed to transmit its value.
        /// </summary>
        bool TransmitFlag { get; set; }


        /// <summary>
        /// Indicates whether the com object receives values.
        /// </summary>
        bool CommunicationFlag { get; set; }

        /// <summary>
        /// Indicates whether the com object is allowed to answer read requests from the bus.
        /// </summary>
        bool ReadFlag { get; set; }

        /// <summary>
        /// Indicates whether the com object is writing its values into the logic input automatically.
        /// </summary>
        bool UpdateFlag { get; set; }
    }
}
