/*
 * Holds one function entry's settings (id, localized label and tooltip, flags, entity name,
 * application id) and turns them into a UiFunction for display or a DtmFunctionInfo for listings.
 * Enable and Disable keep the Enabled flag in step with the attached UiFunction. Equality, hashing
 * and the operators all treat Id plus EntityName as the identity.
 */
using System;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.FunctionManagement.Extensions;
using Fdt;
using Fdt.Dtm.Functions;
using ApplicationId = Fdt.ApplicationId;

namespace ZenbeFen.FdiDtm.FunctionManagement
{
    internal sealed class DtmFunction : IEquatable<DtmFunction>
    {
        public int Id { get; set; }

        public LazyLocalizedString Label { get; set; }

        public LazyLocalizedString ToolTip { get; set; }

        public bool IsOnline { get; set; }

        public bool IsModal { get; set; }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }
        public string EntityName { get; set; }

        public bool IsEntityNameCustom { get; set; }
        public string[] FallbackEntityNames { get; set; }

        public ApplicationId? ApplicationId { get; set; }

        public UiFunction UiFunction { get; set; }

        public override string ToString() => $"{this.EntityName} - ID[{this.Id}] - {this.Label}";

        /// <summary>
        /// Returns early when already disabled, so UiFunction is only called on a real change;
        /// while Enabled is true, UiFunction must be non-null.
        /// </summary>
        public void Disable()
        {
            if (!this.Enabled)
            {
                return;
            }

            this.Enabled = false;
            this.UiFunction.Disable();
        }

        public void Enable()
        {
            if (this.Enabled)
            {
                return;
            }

            this.Enabled = true;
            this.UiFunction.Enable();
        }

        /// <summary>
        /// An attached UiFunction is returned as is, so the localizer and current flags only matter
        /// when none is attached. The built object is not stored back, so each such call creates a
        /// new one. Its hidden argument is the inverse of Visible.
        /// </summary>
        public UiFunction ToUiFunction(ILocalizer localizer)
        {
            var function = this.UiFunction;
            if (function == null)
            {
                function = new UiFunction(
                    this.Id,
                    this.Label.Loc(localizer),
                    this.Enabled,
                    !this.Visible) {
                    Descriptor = this.ToolTip.Loc(localizer),
                    ApplicationId = this.ApplicationId
                };
            }

            return function;
        }

        public DtmFunctionInfo ToFunctionInfo(ILocalizer localizer)
        {
            return new DtmFunctionInfo {
                Id = this.Id,
                EntityName = this.EntityName,
                IsModal = this.IsModal,
                IsOnline = this.IsOnline,
                Label = this.Label.Loc(localizer),
                ToolTip = this.ToolTip.Loc(localizer),
            };
        }

        public bool Equals(DtmFunction other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Label, flags and ApplicationId are ignored: two entries with Id 5 and the same
            // EntityName are equal even with different labels. String.Equals is ordinal and treats
            // two nulls as equal.
            return this.Id == other.Id && String.Equals(this.EntityName, other.EntityName);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((DtmFunction) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiplication wrap on overflow; Id 1 with a null EntityName
                // hashes to 397.
                return (this.Id * 397) ^ (this.EntityName != null ? this.EntityName.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// Object.Equals handles null on either side before calling the overridden Equals.
        /// </summary>
        public static bool operator ==(DtmFunction left, DtmFunction right) => Object.Equals(left, right);

        public static bool operator !=(DtmFunction left, DtmFunction right) => !Object.Equals(left, right);
    }
}
