namespace Newtonsoft.Json.Bson
{
    /// <summary>
    /// Represents a BSON Oid (object id).
    /// </summary>
    public class BsonObjectId
    {
        /// <summary>
        /// Gets or sets the value of the Oid.
        /// </summary>
        /// <value>The value of the Oid.</value>
        public byte[] Value { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BsonObjectId"/> class.
        /// </summary>
        /// <param name="value">The Oid value.</param>
        public BsonObjectId(byte[] value)
        {
            // The null check comes first, so a null array fails before its Length is read.
            Newtonsoft.Json.Utilities.ValidationUtils.ArgumentNotNull(value, "value");

            // A BSON ObjectId is exactly 12 bytes; any other length throws ArgumentException.
            if (value.Length != 12)
                throw new System.ArgumentException("An ObjectId must be 12 bytes", "value");

            Value = value;
        }
    }
}
