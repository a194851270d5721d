/*
 * Exception raised when layout data cannot be used. Each instance carries a Reason code. For count
 * and version problems it also carries a Mismatch, which holds the expected value and, when one
 * was found, the actual value. The static Make methods are the factories: each one builds the
 * message, sets the reason and fills in the mismatch data.
 */
using System;

namespace Dravevio.LogicController.Persistence {
    public class InvalidLayoutDataException : Exception {
        
        /// <summary>
        /// Only the first two members have explicit values, so the later ones take 2, 3 and 4 in
        /// order.
        /// </summary>
        public enum Reasons {
            Generic = 0,
            NoVersionFound = 1,
            DifferentVersionsFound,
            WouldResultInTooManyComObjects,
            WouldResultInTooManyWebInOuts
        }

        public class Mismatch {
            public Mismatch() {}
            public uint Expected;
            /// <summary>
            /// Left null when nothing was found to compare, as in MakeNoVersionFound.
            /// </summary>
            public uint? Was;
        }

        private readonly Reasons _reason;
        public Reasons Reason { get { return _reason; } }
        private Mismatch _mismatch;
        public Mismatch MismatchInfo { get { return _mismatch; } }

        /// <summary>
        /// Wraps another exception under Reason Generic with the fixed message "exception", and
        /// sets no MismatchInfo.
        /// </summary>
        public InvalidLayoutDataException(Exception wrapped) : base("exception", wrapped) {
            _reason = Reasons.Generic;
        }

        /// <summary>
        /// The message is built with string.Format, so any braces in format must match the args
        /// given.
        /// </summary>
        public InvalidLayoutDataException(Reasons reason, string format, params Object[] args) : base(string.Format(format, args)) {
            _reason = reason;
        }
    
        public static InvalidLayoutDataException MakeGeneric(Exception wrapped) {
            return new InvalidLayoutDataException(wrapped);
        }

        public static InvalidLayoutDataException MakeWouldResultInTooManyComObjects(int count, int maxCount) {
            // The message shows only the count. The limit is stored in MismatchInfo.Expected, for
            // example count 300 and maxCount 256 give Expected 256 and Was 300.
            var e = new InvalidLayoutDataException(Reasons.WouldResultInTooManyComObjects, "Creating layout would result in too many ({0}) ComObjects", count);
            e._mismatch = new Mismatch { Expected = (uint)maxCount, Was = (uint) count };
            return e;
        }

        public static InvalidLayoutDataException MakeWouldResultInTooManyWebInOuts(int count) {
            var e = new InvalidLayoutDataException(Reasons.WouldResultInTooManyWebInOuts, "Creating layout would result in too many ({0}) Web interfaces", count);
            // The limit here is taken from Statics.SupportedWebObjects and is not passed in by the
            // caller.
            e._mismatch = new Mismatch { Expected = (uint) Statics.SupportedWebObjects, Was = (uint) count };
            return e;
        }

        public static InvalidLayoutDataException MakeNoVersionFound() {
            var e = new InvalidLayoutDataException(Reasons.NoVersionFound, "No version found, but should be {0}", Statics.CurrentLayoutVersion);
            e._mismatch = new Mismatch { Expected = Statics.CurrentLayoutVersion };
            return e;
        }

        public static InvalidLayoutDataException MakeDifferentVersionFound(uint version) {
            var e = new InvalidLayoutDataException(Reasons.DifferentVersionsFound, "Not supported version found; should be {0} but was {1}", Statics.CurrentLayoutVersion, version);
            e._mismatch = new Mismatch { Expected = Statics.CurrentLayoutVersion, Was = version };
            return e;
        }
    }
}
