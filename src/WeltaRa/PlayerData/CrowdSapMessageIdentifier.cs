/*
 * Gives a message a value identity made from five text fields, so that an identifier built from a
 * SapMessage and one built from CrowdSapMessageData compare equal when their fields match. Both
 * constructors copy the same five values as strings. Equality and hashing both run through the
 * dash-joined ToString form, which keeps them consistent for hash-based collections.
 */
using System;

namespace WeltaRa.PlayerData
{
    public class CrowdSapMessageIdentifier : IEquatable<CrowdSapMessageIdentifier>
    {
        private string Id { get; set; }
        private string Number { get; set; }
        private string Transaction { get; set; }
        private string Program { get; set; }
        private string Screen { get; set; }

        public CrowdSapMessageIdentifier(SapMessage sapMessage)
        {
            this.Id = sapMessage.Id;
            this.Number = sapMessage.Number;
            this.Transaction = sapMessage.Transaction;
            this.Program = sapMessage.Program;
            // Screen is turned into text here, while activityScreen is stored as given, so the two
            // sources only match when their screen text is identical.
            this.Screen = sapMessage.Screen.ToString();
        }

        public CrowdSapMessageIdentifier(CrowdSapMessageData crowdSapMessageData)
        {
            this.Id = crowdSapMessageData.msgId;
            this.Number = crowdSapMessageData.msgNumber;
            this.Transaction = crowdSapMessageData.activityTxn;
            this.Program = crowdSapMessageData.activityProg;
            this.Screen = crowdSapMessageData.activityScreen;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            // The exact-type check means an instance of a derived class never equals a base-class
            // instance, even when all five fields match.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            return Equals(obj as CrowdSapMessageIdentifier);
        }

        /// <summary>
        /// Two identifiers are equal when their joined strings match: fields A, 1, T, P, 100 give
        /// "A-1-T-P-100" on both sides.
        /// </summary>
        public bool Equals(CrowdSapMessageIdentifier obj)
        {
            return this.ToString() == obj.ToString();
        }

        /// <summary>
        /// Hashes the same string that equality compares, so equal identifiers always produce the
        /// same hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0}-{1}-{2}-{3}-{4}", Id, Number, Transaction, Program, Screen);
        }
    }
}
