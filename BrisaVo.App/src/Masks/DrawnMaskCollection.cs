/*
 * Holds an ordered list of drawn masks and derives views from it. GetActive returns the active
 * masks, with the first mask standing in when none is active. GetActiveSelection combines the
 * cells of every active mask with OR. The collection also proposes an unused display colour for a
 * new mask and serializes the list as one array under the key "masks".
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.App.Extensions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Masks
{
    [SerializationGuid("8F2D11C1-D3D0-451d-BADF-2BC2C225487F")]
    [SerializationVersion(1)]
    public class DrawnMaskCollection : IMxSerializable
    {
        public List<DrawnMask> Masks { get; }

        public DrawnMaskCollection()
        {
            Masks = new List<DrawnMask>();
        }

        public DrawnMaskCollection(DrawnMask mask) : this()
        {
            Masks.Add(mask);
        }

        public IList<DrawnMask> GetActive()
        {
            var result = Masks.Where(x => x.Active).ToList();
            if (result.IsEmpty() && Masks.Any())
            {
                // This fallback keeps at least one mask in the result whenever the collection has
                // any.
                result.Add(Masks.First());
            }
            return result;
        }

        protected DrawnMaskCollection(MxSerializationInfo info)
        {
            // Copies the stored array into a new list, so later adds and removes do not touch the
            // array.
            Masks = new List<DrawnMask>((DrawnMask[])info.GetValue("masks"));
        }

        public DrawnMask Get(int index)
        {

            return Masks[index];
        }

        public DrawnMask Get(string name)
        {
            // Returns the first mask with that name, or null; GetByName does the same.
            return Masks.FirstOrDefault(x => x.Name == name);
        }

        public FrameMask GetActiveSelection()
        {
            if (Masks.Count == 0)
            {
                return null;
            }
            // Starts from a new mask of the first mask's size; unlike GetActive there is no
            // fallback, so with no active mask the result is just that new mask.
            var result = new FrameMask(Masks[0].Size);
            foreach (var m in Masks.Where(x => x.Active))
            {
                result = FrameMask.Or(result, m);
            }
            return result;
        }

        private bool AreColorsEqual(Color c1, Color c2)
        {
            // Compares raw ARGB channels because Color.Equals also compares names, which would
            // treat Color.Brown and an equal FromArgb colour as different.
            return c1.A == c2.A && c1.R == c2.R && c1.G == c2.G && c1.B == c2.B;
        }

        public Color GetNextColor()
        {
            // Example: with Brown and Magenta in use, Green is returned; once all ten defaults are
            // taken, Brown is reused.
            foreach (var color in _defaultColors)
            {
                if (Masks.Any(x => AreColorsEqual(x.Color, color)) == false)
                {
                    return color;
                }
            }
            return _defaultColors.First();
        }

        public int Count => Masks.Count;

        public DrawnMask this[int index]
        {
            get { return Masks[index]; }
            set { Masks[index] = value; }
        }

        /// <summary>
        /// A public GetEnumerator lets foreach walk the collection without an IEnumerable
        /// interface.
        /// </summary>
        public IEnumerator<DrawnMask> GetEnumerator()
        {
            return Masks.GetEnumerator();
        }

        public void Add(DrawnMask mask)
        {
            Masks.Add(mask);
        }

        public void Remove(DrawnMask mask)
        {
            Masks.Remove(mask);
        }

        public void RemoveAt(int i)
        {
            Masks.RemoveAt(i);
        }

        public DrawnMask GetByName(string name)
        {
            return Masks.FirstOrDefault(x => x.Name == name);
        }

        public void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("masks", Masks.ToArray());
        }

        public override string ToString()
        {
            return $"Count={Count}";
        }

        public void ReplaceBy(DrawnMaskCollection collection)
        {
            Masks.Clear();
            // Adds the same mask instances, not copies, so both collections then share them.
            Masks.AddRange(collection.Masks);
        }

        static readonly Color[] _defaultColors =
        {
            Color.Brown,
            Color.Green,
            Color.Magenta,
            Color.Orange,
            Color.Violet,
            Color.Black,
            Color.Cyan,
            Color.Lime,
            Color.Purple,
            Color.Gray
        };
    }
}
