using System;

namespace TelraVan.Player {
    /// <summary>
    /// Holds the indexes of the play section
    /// </summary>
    public struct PlayLocation {
        /// <summary>
        /// Indexes are 1-based, so 0 marks no position; Empty and FirstDefault differ only in this.
        /// </summary>
        public const int EmptyIndexNumber = 0;
        public const int FirstIndexNumber = 1;

        /// <summary>
        /// Both presets have IsExpectedInstruction false, so a location with the same indexes but
        /// checking an expected result is not equal to them.
        /// </summary>
        public static readonly PlayLocation Empty = new PlayLocation(EmptyIndexNumber, EmptyIndexNumber, EmptyIndexNumber);
        public static readonly PlayLocation FirstDefault = new PlayLocation(FirstIndexNumber, FirstIndexNumber, FirstIndexNumber);

        /// <summary>
        /// Section Index
        /// </summary>
        public int SectionIndex;

        /// <summary>
        /// Step Index
        /// </summary>
        public int StepIndex;

        /// <summary>
        /// Instruction Index
        /// </summary>
        public int InstructionIndex;

        /// <summary>
        /// Is Expected Instruction
        /// </summary>
        public bool IsExpectedInstruction;


        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="sectionIndex"></param>
        /// <param name="stepIndex"></param>
        /// <param name="instructionIndex"></param>
        /// <param name="isExpectedInstruction"></param>
        public PlayLocation(int sectionIndex, int stepIndex, int instructionIndex, bool isExpectedInstruction = false) {
            SectionIndex = sectionIndex;
            StepIndex = stepIndex;
            InstructionIndex = instructionIndex;
            IsExpectedInstruction = isExpectedInstruction;
        }


        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>String representation of the PlayLocation</returns>
        public override string ToString() {
            return string.Format("SectionIndex: {0}, StepIndex: {1}, InstructionIndex: {2}, IsExpectedInstruction: {3}", SectionIndex,
                StepIndex, InstructionIndex, IsExpectedInstruction);
        }

        /// <summary>
        /// Check Equals
        /// </summary>
        /// <param name="other">PlayLocation</param>
        /// <returns>Returns true if equals</returns>
        public bool Equals(PlayLocation other) {
            // All four fields take part, so the same instruction index with and without an
            // expected-result check counts as two different locations.
            return SectionIndex == other.SectionIndex && StepIndex == other.StepIndex && InstructionIndex == other.InstructionIndex && IsExpectedInstruction == other.IsExpectedInstruction;
        }

        /// <summary>
        /// Check Equals
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>Returns true if equals</returns>
        public override bool Equals(object obj) {
            // A null object can never be a boxed PlayLocation, so this returns false before the
            // type test.
            if (ReferenceEquals(null, obj))
                return false;
            return obj is PlayLocation && Equals((PlayLocation)obj);
        }

        /// <summary>
        /// GetHashCode
        /// </summary>
        /// <returns>Returns value for hash codes</returns>
        public override int GetHashCode() {
            // Multiplying by 397 and XOR-ing spreads the fields, e.g. (1,1,1,false) gives
            // ((1*397^1)*397^1)*397^0; the arithmetic may overflow and wrap, which is harmless for
            // a hash.
            int hashCode = SectionIndex;
            hashCode = (hashCode * 397) ^ StepIndex;
            hashCode = (hashCode * 397) ^ InstructionIndex;
            hashCode = (hashCode * 397) ^ IsExpectedInstruction.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Operator of Comparing PlayLocations
        /// </summary>
        /// <param name="pl1">1st PlayLocation to compare</param>
        /// <param name="pl2">2nd PlayLocation to compare</param>
        /// <returns>Return true, if the PlayLocations are equal</returns>
        public static bool operator ==(PlayLocation pl1, PlayLocation pl2) {
            // Equality is field by field through Equals(PlayLocation), keeping == consistent with
            // Equals and GetHashCode.
            return pl1.Equals(pl2);
        }
        /// <summary>
        /// Operator NOT Equals
        /// </summary>
        /// <param name="pl1">1st PlayLocation to compare</param>
        /// <param name="pl2">2nd PlayLocation to compare</param>
        /// <returns>Return false, if the PlayLocations are equal</returns>
        public static bool operator !=(PlayLocation pl1, PlayLocation pl2) {
            return !pl1.Equals(pl2);
        }
    }
}
