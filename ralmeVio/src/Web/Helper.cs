/*
 * Static helpers for Web Forms pages: depth-first searches of the control tree, binding an enum to
 * a list control, resolving a type by name, and mapping app-relative paths to disk.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using FredCK.FCKeditorV2;
using System.Web;

namespace ralmeVio.Web
{
    public class Helper
    {
        #region Find Controls
        /// <summary>
        /// Depth-first search for the first control of type T whose ID equals id, ignoring case.
        /// The starting control itself is never tested. A child of another type, or with another
        /// ID, is searched inside before the loop moves to its next sibling.
        /// </summary>
        public static T FindControl<T>(Control startingControl, string id) where T : Control
        {
            T found = default(T);

            foreach (Control activeControl in startingControl.Controls)
            {
                found = activeControl as T;
                if (found == null)
                {
                    found = FindControl<T>(activeControl, id);
                } else if(String.Compare(id, found.ID, true) != 0) {
                    found = FindControl<T>(activeControl, id);
                }

                if (found != null)
                {
                    break;
                }
            }
            return found;
        }

        public static Control FindControlRecursive(Control root, string id)
        {
            // Unlike FindControl<T>, this tests root itself first and compares IDs
            // case-sensitively; it returns the first match in pre-order, or null.
            if (root.ID == id)
            {
                return root;
            }

            foreach (Control control in root.Controls)
            {
                Control foundControl = FindControlRecursive(control, id);
                if (foundControl != null)
                {
                    return foundControl;
                }
            }

            return null;
        }

        public static List<T> FindControlsRecursive<T>(Control parent) where T : Control
        {
            var foundControls = new List<T>();
            FindControlsRecursive<T>(parent, foundControls);

            return foundControls;
        }
        public static void FindControlsRecursive<T>(Control parent, List<T> foundControls) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                // A match is not searched inside, so a T nested in another T is not collected; the
                // parent itself is never added.
                if (control is T) foundControls.Add((T)control);
                else if (control.Controls.Count > 0)
                {
                    FindControlsRecursive<T>(control, foundControls);
                }
            }
        }

       
        #endregion

        public static void BindEnum(ListControl ddl, Type enumType)
        {
            ddl.DataSource = ralmeVio.Data.Utils.EnumToList(enumType);
            // The bound items must expose Value and Key properties: Value is shown as the text and
            // Key becomes the item's value.
            ddl.DataTextField = "Value";
            ddl.DataValueField = "Key";
            ddl.DataBind();
        }

        public static void BindEnum<T>(ListControl ddl)
        {
            Helper.BindEnum(ddl, typeof(T));
        }

        public static Type GetType(string strType)
        {
            // Returns null when the name cannot be resolved; a name without assembly qualification
            // is looked up only in the calling assembly and mscorlib.
            return System.Type.GetType(strType);
        }

        public static string FilePath(string input)
        {
            //ie. (~/files/file.pdf > c:\inetpub\wwwroot\files\file.pdf )
            if (!string.IsNullOrEmpty(input) && input.StartsWith("~/"))
                input = HttpContext.Current.Server.MapPath(input);
            // Null, empty, and paths not starting with ~/ come back unchanged; mapping needs a
            // current HttpContext.
            return input;
        }
    }
}
