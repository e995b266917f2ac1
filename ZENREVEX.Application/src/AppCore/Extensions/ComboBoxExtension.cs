/*
 * Replaces all items of a WinForms ComboBox or ToolStripComboBox with strings while trying to keep
 * the previous selected index. The enumerable overload copies the items into an array and calls
 * the array overload, and the ToolStripComboBox version repeats the same steps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZENREVEX.Application.AppCore.Extensions
{
    public static class ComboBoxExtension
    {
        public static void ResetItems(this ComboBox comboBox, IEnumerable<string> items,
            bool selectFirstItemByDefault = true)
        {
            ResetItems(comboBox, items.ToArray(), selectFirstItemByDefault);
        }

        public static void ResetItems(this ComboBox comboBox, string[] items, bool selectFirstItemByDefault = true)
        {
            // When the old and new lists are both empty there is nothing to change, so the box is
            // left untouched.
            if (comboBox.Items.Count == 0 && items.Length == 0)
            {
                return;
            }

            // The index is read before Clear, because Clear resets SelectedIndex to -1.
            var selectedIndex = comboBox.SelectedIndex;
            comboBox.Items.Clear();
            comboBox.Items.AddRange(items.Select(x => (object)x).ToArray());
            if (comboBox.Items.Count == 0)
            {
                return;
            }

            // The old index is kept only if it still fits the new list. Index 4 with 3 new items,
            // or -1 with no prior selection, falls back to 0. If selectFirstItemByDefault is
            // false, nothing is selected.
            if (selectedIndex >= comboBox.Items.Count || selectedIndex < 0)
            {
                if (selectFirstItemByDefault)
                {
                    selectedIndex = 0;
                }
                else
                {
                    return;
                }
            }

            comboBox.SelectedIndex = selectedIndex;
        }

        public static void ResetItems(this ToolStripComboBox comboBox, string[] items,
            bool selectFirstItemByDefault = true)
        {
            if (comboBox.Items.Count == 0 && items.Length == 0)
            {
                return;
            }

            var selectedIndex = comboBox.SelectedIndex;
            comboBox.Items.Clear();
            comboBox.Items.AddRange(items.Select(x => (object)x).ToArray());
            if (comboBox.Items.Count == 0)
            {
                return;
            }

            if (selectedIndex >= comboBox.Items.Count || selectedIndex < 0)
            {
                if (selectFirstItemByDefault)
                {
                    selectedIndex = 0;
                }
                else
                {
                    return;
                }
            }

            comboBox.SelectedIndex = selectedIndex;
        }
    }
}
