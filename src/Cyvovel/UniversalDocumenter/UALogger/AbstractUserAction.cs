/*
 * Base type for every recorded action: screenshot names before and after, screen coordinates, time
 * stamp, window details and an enabled flag. The XmlInclude attributes let XmlSerializer write and
 * read the listed subclasses through a base-typed reference. Subclasses supply the image names and
 * their own detail for ToString.
 */
using WeltaRa.Utils.win;
using System;

using System.Xml.Serialization;

namespace Cyvovel.UniversalDocumenter.UALogger
{
    [Serializable]
    [XmlInclude(typeof(MouseUserAction))]
    [XmlInclude(typeof(SingleKeyUserAction))]
    [XmlInclude(typeof(MultipleKeysUserAction))]
    public abstract class AbstractUserAction
    {
        public abstract string ImageBefore { get; }

        public abstract string ImageAfter { get; }

        /// <summary>
        /// int.MinValue marks an unset coordinate; ReportGenerator.CreateActionLocation turns any
        /// such X or Y into a null location.
        /// </summary>
        private int x = int.MinValue;
        public virtual int X {
            get {
                return this.x;
            }
            set {
                this.x = value;
            }
        }

        private int y = int.MinValue;
        public virtual int Y
        {
            get
            {
                return this.y;
            }
            set
            {
                this.y = value;
            }
        }

        private DateTime timeStamp;
        public virtual DateTime TimeStamp { get { return timeStamp; } set { timeStamp = value; } }

        private bool enabled;
        public bool IsEnabled { get{return enabled;} set{enabled=value;} }

        /// <summary>
        /// Supplies the subclass detail that ToString places last inside its brackets.
        /// </summary>
        protected abstract String SpecificToString();


        public virtual WindowInfo WindowInfo { get; set; }

        public override String ToString()
        {
            return $"{GetType()?.ToString()}[{nameof(ImageBefore)}={ImageBefore}, {nameof(ImageAfter)}={ImageAfter}, {nameof(X)}={X.ToString()}, {nameof(Y)}={Y.ToString()}, {nameof(TimeStamp)}={TimeStamp.ToString()}, {nameof(WindowInfo)}={WindowInfo?.ToString()},{SpecificToString()}]]";
        }

        /// <summary>
        /// MemberwiseClone copies fields only, so reference members such as WindowInfo are shared
        /// by the original and the clone.
        /// </summary>
        public AbstractUserAction ShallowClone()
        {
            return (AbstractUserAction)this.MemberwiseClone();
        }
    }
}
