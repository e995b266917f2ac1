/*
 * Extends a boolean frame mask with a name, a display colour and Active and Shaded flags, and
 * offers factories for a full-frame mask and a single-sensel mask. GetObjectData saves the
 * metadata, and the protected serialization constructor restores it under the same keys. Equality
 * and hashing look only at metadata and size, never at cell contents, so masks with the same name,
 * colour, flags and size compare equal whatever cells they cover.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using BrisaVo.App.Models;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Masks
{
    [SerializationGuid("55C86975-6BF1-4c0a-9265-D56E929B6A3F")]
    [SerializationVersion(1)]
    public class DrawnMask : FrameMask, IEquatable<DrawnMask>
    {
        private const string SENSEL_MASK_NAME = "Sensel Mask";
        private static readonly Color _senselMaskColor = Color.Red;
        public const string FULL_FRAME_MASK = "Full Frame Mask";
        public static Color RegularColor = Color.Black;

        public static readonly string HEAL_MASK = "Heal Mask";
        public static readonly string ACTIVE_MASK = "Active Mask";
        public static readonly string FIX_ZERO_MASK = "FIX_ZERO";
        public static readonly string FEET_PRINT = "FEET_PRINT";

        public bool Active { get; set; }
        /// <summary>
        /// 0 - full frame mask.
        /// </summary>
        public int No { get; set; }

        [Description("Name of the mask.")]
        public string Name { get; set; }
        [Description("Color to image mask.")]
        public Color Color { get; set; }
        public bool Shaded { get; set; }

        /// <summary>
        /// Builds the default mask by inverting a fresh FrameMask of the frame size and taking its
        /// array as cell data; the result is neither shaded nor active.
        /// </summary>
        public static DrawnMask CreateFullFrameMask(Size frameSize)
        {
            var mask = new FrameMask(frameSize).Invert();
            return new DrawnMask(frameSize, RegularColor, FULL_FRAME_MASK)
            {
                Shaded = false,
                Active = false,
                data = mask.GetArray()
            };
        }

        public DrawnMask(Size size, Color color, string name) : base(size)
        {
            Color = color;
            Name = name;
            Shaded = true;
        }

        public DrawnMask(DrawnMask dm) : base(dm)
        {
            Color = dm.Color;
            Name = dm.Name;
            Shaded = dm.Shaded;
            Active = dm.Active;
        }

        public DrawnMask(FrameMask source, Color color, string name) : this(source.Size, color, name)
        {
            Copy(source, this);
        }

        public DrawnMask(DrawnMask source, Color color, string name) : this(source.Size, color, name)
        {
            // The cast selects FrameMask.Copy; without it the DrawnMask.Copy overload would be
            // chosen and would overwrite the colour, name and flags just set with those of source.
            Copy((FrameMask)source, this);
        }

        protected DrawnMask(MxSerializationInfo info) : base(info)
        {
            Active = info.GetBoolean("active");
            Color = Color.FromArgb(info.GetInt32("color"));
            Name = info.GetString("name");
            Shaded = info.GetBoolean("shaded");
        }

        public static void Copy(DrawnMask source, DrawnMask dest)
        {
            // Casting both arguments calls the base copy of cell data rather than recursing into
            // this overload.
            Copy((FrameMask)source, (FrameMask)dest);

            dest.Color = source.Color;
            dest.Name = source.Name;
            dest.Shaded = source.Shaded;
            dest.Active = source.Active;
        }

        public override FrameMask applyOffsetAndCut(Point location, Size size)
        {
            // An unchanged origin and size returns this same instance, not a copy, so changes to
            // the result affect this mask.
            if (location.X == 0 && location.Y == 0 && size.Width == Width && size.Height == Height)
            {
                return this;
            }
            // The cut must lie fully inside the mask, otherwise MxWrongFrameSizeException is
            // thrown.
            if (location.Y < 0 || location.Y + size.Height > Height || location.X < 0 || location.X + size.Width > Width)
            {
                throw new MxWrongFrameSizeException($"Can't cut a frame with size ({size.Height},{size.Width}) at ({location.X},{location.Y}) from a frame with size ({Height},{Width}).");
            }
            var result = new DrawnMask(size, Color, Name + " cr");
            for (var y = 0; y < result.Height; y++)
            {
                for (var x = 0; x < result.Width; x++)
                {
                    // Both arrays are row-major. Example: cutting 3x2 at (2,1) from a 5-wide mask
                    // copies source index (1+0)*5+2 = 7 into result index 0.
                    result.data[y * size.Width+ x] = data[(location.Y + y) * width  + location.X + x];
                }
            }
            result.Shaded = Shaded;
            result.Active = Active;
            return result;
        }

        /// <summary>
        /// Checks the full-frame, heal and active names only; a null name throws
        /// NullReferenceException.
        /// </summary>
        public static bool IsNameReserved(string name)
        {
            return name.Equals(FULL_FRAME_MASK) || name.Equals(HEAL_MASK) || name.Equals(ACTIVE_MASK);
        }

        /// <summary>
        /// Full frame mask is default mask.
        /// </summary>
        public bool IsFullFrame
        {
            // Depends only on No, not on Name or cells; this class never assigns No, so it stays 0
            // unless set elsewhere.
            get { return No == 0; }
        }

        public static DrawnMask CreateSenselMask(Size size, Point point)
        {
            // Coordinates are shown one-based: point (0,4) gives "Sensel Mask (1x5)", which
            // IsSenselMask recognises by its prefix.
            var name = $"{SENSEL_MASK_NAME} ({point.X + 1}x{point.Y + 1})";
            var result = new DrawnMask(size, _senselMaskColor, name);
            result.Set(point.X,point.Y, true);
            result.Active = true;
            return result;
        }
        public bool IsSenselMask()
        {
            return Name.StartsWith(SENSEL_MASK_NAME);
        }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("active", Active);
            // The colour is stored as an ARGB integer, so a named colour comes back as an unnamed
            // colour with the same components.
            info.AddValue("color", Color.ToArgb());
            info.AddValue("name", Name);
            info.AddValue("shaded", Shaded);
        }

        public void Or(FrameMask mask)
        {
            // Merges in place; the array of mask must be at least as long as this one, or an
            // IndexOutOfRangeException is thrown.
            var data = mask.GetArray();
            for (var i = 0; i < this.data.Length; i++)
            {
                this.data[i] = this.data[i] || data[i];
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var maskToCompare = obj as DrawnMask;
            return maskToCompare != null && Equals(maskToCompare);
        }

        public bool Equals(DrawnMask dm)
        {
            if (dm == null)
            {
                return false;
            }
            // Cell data and No are not compared. Color.Equals also compares colour names, so
            // Color.Red and an equal FromArgb value differ here.
            if (Active == dm.Active && Color.Equals(dm.Color) && Height == dm.Height && Width == dm.Width && Name == dm.Name && Shaded == dm.Shaded)
            {
                return true;
            }
            return false;
        }

        public static bool operator ==(DrawnMask dm1, DrawnMask dm2)
        {
            if (((object)dm1 == null) || ((object)dm2 == null))
            {
                // When either side is null, object.Equals returns true only if both are null.
                return Equals(dm1, dm2);
            }
            return dm1.Equals(dm2);
        }

        public static bool operator !=(DrawnMask dm1, DrawnMask dm2)
        {
            return !(dm1 == dm2);
        }

        public override int GetHashCode()
        {
            if (Name == null)
            {
                return 0;
            }
            // Hashing by Name alone agrees with Equals, since equal masks share a name.
            return Name.GetHashCode();
        }

        public override string ToString()
        {
            return $"{Name} {Color.Name} {Active}";
        }
    }
}
