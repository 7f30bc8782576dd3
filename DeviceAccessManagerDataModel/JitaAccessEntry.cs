namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a Just-in-Time Access (JITA) access entry for media access control devices (currently CdDvd only).
    /// </summary>
    [DataContract]
    public class JitaAccessEntry : AccessEntry, IComparable
    {
        /// <summary>
        /// A value representing the amount of time allowed access in JITA mode.
        /// </summary>
        private int jitaDuration;

        /// <summary>
        /// A value indicating whether the JITA duration can be updated.
        /// </summary>
        private bool durationCanBeEdited;

        /// <summary>
        /// Initializes a new instance of the JitaAccessEntry class.
        /// </summary>
        public JitaAccessEntry()
        {
        }

        /// <summary>
        /// Initializes a new instance of the JitaAccessEntry class.
        /// </summary>
        /// <param name="entryToCopy">The entry to copy.</param>
        public JitaAccessEntry(JitaAccessEntry entryToCopy)
            : base(entryToCopy)
        {
            // A null source is passed to the base constructor first, so a null copy depends on its
            // handling.
            if (entryToCopy != null)
            {
                this.DurationCanBeEdited = entryToCopy.DurationCanBeEdited;
                this.JitaDuration = entryToCopy.JitaDuration;
                // The duration setter marks the entry dirty, so the source's flag is copied last.
                this.IsDirty = entryToCopy.IsDirty;
            }
        }

        /// <summary>
        /// Gets or sets the amount of time allowed access in JITA mode.
        /// </summary>
        /// <remarks>
        /// Permitted values are: -1 = is a sentinel value which represents the JITA duration being unset,
        /// 0 = unlimited access, and positive integer values up to 600 for all other values which represent
        /// the duration in minutes for which media access is permitted.
        /// </remarks>
        [DataMember]
        public int JitaDuration
        {
            get
            {
                return this.jitaDuration;
            }

            set
            {
                // Changes to JITA duration track against IsDirty, so copies of this AccessEntry sub-type
                // should use the copy constructor to preserve the flag value setting.
                this.IsDirty = true;

                const int MaxDuration = 600;

                // Clamp the JITA duration to the range -1 (NOT_SET) to MaxDuration.
                this.SetProperty(ref this.jitaDuration, Math.Min(Math.Max(value, -1), MaxDuration), "JitaDuration");

                // -1 means unset, so the duration is never editable; 0 (unlimited) and 1 to 600
                // follow CanBeEdited.
                if (this.jitaDuration == -1)
                {
                    this.DurationCanBeEdited = false;
                }
                else if (this.jitaDuration == 0)
                {
                    this.DurationCanBeEdited = this.CanBeEdited;
                }
                else
                {
                    this.DurationCanBeEdited = this.CanBeEdited;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the JITA duration can be updated.
        /// </summary>
        [IgnoreDataMember]
        public bool DurationCanBeEdited
        {
            get
            {
                return this.durationCanBeEdited;
            }

            set
            {
                this.SetProperty(ref this.durationCanBeEdited, value, "DurationCanBeEdited");
            }
        }

        /// <summary>
        /// Compares two JitaAccessEntry instances and returns a value indicating whether the value of the second operand
        /// is greater than the value of the first operand.
        /// </summary>
        /// <param name="x">A JitaAccessEntry instance.</param>
        /// <param name="y">A JitaAccessEntry instance.</param>
        /// <returns>True if the value of the second operand is greater than the value of the first operand.</returns>
        public static bool operator >(JitaAccessEntry x, JitaAccessEntry y)
        {
            if (x == null)
            {
                throw new ArgumentNullException("x");
            }

            return x.CompareTo(y) > 0;
        }

        /// <summary>
        /// Compares two JitaAccessEntry instances and returns a value indicating whether the value of the second operand
        /// is less than the value of the first operand.
        /// </summary>
        /// <param name="x">A JitaAccessEntry instance.</param>
        /// <param name="y">A JitaAccessEntry instance.</param>
        /// <returns>True if the value of the second operand is less than the value of the first operand.</returns>
        public static bool operator <(JitaAccessEntry x, JitaAccessEntry y)
        {
            if (x == null)
            {
                throw new ArgumentNullException("x");
            }

            return x.CompareTo(y) < 0;
        }

        /// <summary>
        /// Evaluates the current instance relative to another instance of the same type.
        /// </summary>
        /// <param name="obj">The instance with which to evaluate the current instance.</param>
        /// <returns>-1 if the current instance is less than the specified instance, 0 if they are reference values
        /// are equal, and 1 if the current instance is greater than the specified instance.</returns>
        public int CompareTo(object obj)
        {
            // The cast throws for a null or non-JITA argument; access level is compared first,
            // then duration.
            JitaAccessEntry jitaAccessEntry = (JitaAccessEntry)obj;
            int result = 0;
            if (this.AccessLevel != jitaAccessEntry.AccessLevel)
            {
                result = this.AccessLevel.CompareTo(jitaAccessEntry.AccessLevel);
            }
            else
            {
                result = this.JitaDuration.CompareTo(jitaAccessEntry.JitaDuration);
            }

            return result;
        }

        /// <summary>
        /// Returns a text description of the access entry suitable for use in audit logs.
        /// </summary>
        public override string ToString()
        {
            string logEntry = string.Empty;

            // Levels not listed, such as None, produce an empty string.
            switch (this.AccessLevel)
            {
                case DeviceAccessLevel.Allow:
                    logEntry = AccessLevelItem.Allow.DisplayName;
                    break;
                case DeviceAccessLevel.AllowFull:
                    logEntry = AccessLevelItem.AllowFull.DisplayName;
                    break;
                case DeviceAccessLevel.AllowReadOnly:
                    logEntry = AccessLevelItem.AllowReadOnly.DisplayName;
                    break;
                case DeviceAccessLevel.AllowJita:
                    // Only AllowJita mentions duration: 0 is unlimited, 1 singular, else minutes,
                    // e.g. 15 gives the plural text with 15.
                    if (this.JitaDuration == 0)
                    {
                        logEntry = Properties.Resources.AuditJitaDescriptionUnlimited;
                    }
                    else if (this.JitaDuration == 1)
                    {
                        logEntry = Properties.Resources.AuditJitaDescriptionOneMinute;
                    }
                    else
                    {
                        logEntry = string.Format(
                            CultureInfo.CurrentCulture,
                            Properties.Resources.AuditJitaDescriptionMinutes,
                            this.JitaDuration);
                    }

                    break;
                case DeviceAccessLevel.Deny:
                    logEntry = AccessLevelItem.Deny.DisplayName;
                    break;
            }

            return logEntry;
        }
    }
}
