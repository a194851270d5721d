/*
 * Implements a communication object that exists only in memory. Values written through
 * SendNewValue, PopulateNewValue or RestoreValue are simply stored, and CommitChanges and
 * TriggerRequestValue do nothing. The object is identified by a number and a bit size, and
 * GetRestoreInfo captures that number plus any assigned subtype for later restoring.
 */
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController
{
   using System.Collections.Generic;

   public class WebComObject : IComObject
   {
      public WebComObject(int sizeInBit, uint number)
      {
         SizeInBit = sizeInBit;
         Number = number;
         // Name starts as the decimal form of the number, so 10000 gives "10000", and it can be
         // replaced later.
         Name = number.ToString();
      }

      public int SizeInBit { get; private set; }

      public uint Number { get; private set; }

      public IDatapointType DatapointType { get; set; }

      public IDatapointSubtype DatapointSubtype { get; set; }

      public Value Value { get; private set; }

      public IDatapointTypeFault DatapointTypeFault { get; private set; }

      public string Name { get; set; }

      public void CommitChanges() { }

      public bool IsActive { get; set; }

      public bool ReadOnInitFlag { get; set; }

      public void SendNewValue(Value value)
      {
         Value = value;
      }

      /// <summary>
      /// This is always null, so callers that enumerate group addresses must check for null first.
      /// </summary>
      public IEnumerable<IGroupAddress> GroupAddresses { get { return null; } }

      public bool NewValuePopulated { get; set; }

      /// <summary>
      /// Only this path sets NewValuePopulated; SendNewValue and RestoreValue change Value without
      /// touching the flag.
      /// </summary>
      public void PopulateNewValue(Value value)
      {
         Value = value;
         NewValuePopulated = true;
      }

      public void RestoreValue(Value value)
      {
         Value = value;
      }

      public void TriggerRequestValue() { }

      public void InitDatapointType(IDatapointType datapointType, uint? subtypeNumber, bool fromLoader = false)
      {
         DatapointType = datapointType;
         // With no subtype number the subtype is set to null, and GetRestoreInfo then records a
         // null SubTypeNumber.
         DatapointSubtype = subtypeNumber.HasValue ? datapointType.GetSubType(subtypeNumber.Value) : null;
      }

      public ComObjectInitInfo GetRestoreInfo()
      {
         return new ComObjectInitInfo
         {
            Number = Number,
            SubTypeNumber = DatapointSubtype == null ? (uint?)null : DatapointSubtype.Number
         };
      }

      public bool WriteFlag { get; set; }
      public bool TransmitFlag { get; set; }
      public bool CommunicationFlag { get; set; }
      public bool ReadFlag { get; set; }
      public bool UpdateFlag { get; set; }

      public override string ToString()
      {
         // Prints, for example, WEB[10000] followed by the size text from MakeSizeInBitsText.
         return string.Format("WEB[{0}] ({1})", Number, this.MakeSizeInBitsText());
      }
   }
}
