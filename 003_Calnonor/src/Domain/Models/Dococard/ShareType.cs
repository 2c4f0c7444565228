/*
 * Fixed set of three share filters, each registered by id in Values when the class initializes. Of
 * looks one up by id, Default returns ALL, and All lists them ordered by Id for display.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calnonor.Domain.Models.Dococard {

    /// <remarks>Immutable</remarks>
    public sealed class ShareType {

        /// <summary>
        /// Must stay above the instances, since static initializers run in text order and each
        /// constructor adds to this dictionary.
        /// </summary>
        public static readonly Dictionary<byte, ShareType> Values = new Dictionary<byte, ShareType>();

        /// <summary>
        /// Id and display index are equal for all three entries: 1, 2 and 3.
        /// </summary>
        public static readonly ShareType TargetAll = new ShareType(1, "ALL", 1);
        public static readonly ShareType PrivateType = new ShareType(2, "PRIVATE", 2);
        public static readonly ShareType SharedType = new ShareType(3, "SHARED", 3);

        private readonly byte id;
        private readonly string parameterValue;
        private readonly int displayIndex;

        private ShareType(byte id, string paramKey, int displayIndex) {
            this.id = id;
            this.parameterValue = paramKey;
            this.displayIndex = displayIndex;
            // A repeated id would throw here and break the type's initialization.
            Values.Add(id, this);
        }

        public byte Id { get { return id; } }
        public string ParameterValue { get { return parameterValue; } }
        public int DisplayIndex { get { return displayIndex; } }
        /// <summary>
        /// An id outside 1 to 3 throws KeyNotFoundException; unlike DocabErrorCase.Of, there is no
        /// fallback.
        /// </summary>
        public static ShareType Of(byte id) {
            return Values[id];
        }

        public static ShareType Default() {
            return TargetAll;
        }
        public static IList<ShareType> All() {
            // Returns a new list ordered by Id: ALL, PRIVATE, SHARED.
            return Values.Select(x => x.Value).OrderBy(x => x.Id).ToList();
        }

        public override string ToString() {
            // Returns the parameter text, for example "SHARED".
            return ParameterValue;
        }
    }
}
