/*
 * Shows one serial source as a row in a drop-down, with its name and three buttons that apply that
 * source to this visualizer, to all visualizers, or to those sharing the current source. Clicking
 * the name or the current-visualizer button raises the control's own Click. The other two buttons
 * raise ApplyAll or ApplyMatching, with this control as sender.
 */
using System;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI
{
   public partial class ccSourceMenuItem : UserControl
   {
      /// <summary>
      /// Id of the row's source, fixed at construction.
      /// </summary>
      private readonly int m_nSourceId;

      public ccSourceMenuItem ( SerialSource src, SerialSource srcCurrent )
      {
         if ( src == null )
            throw new ArgumentNullException ( "src" );

         InitializeComponent ();

         m_nSourceId = src.Id;

         lblSource.Text = src.DisplayName;

         BackColor = ProfessionalColors.ToolStripDropDownBackground;
         AutoSize  = true;

         // The row for the visualizer's current source shows its name in bold.
         if ( src == srcCurrent )
            lblSource.Font = new System.Drawing.Font ( lblSource.Font, System.Drawing.FontStyle.Bold );

         // A null current source appears as "no source" in the matching button's tooltip.
         var strCurrent = srcCurrent?.DisplayName ?? "no source";

         // These tooltips replace the designer's generic text with text naming this source.
         ttToolTips.SetToolTip ( bttnApplyAll,     "Set source for all visualizers to " + src.DisplayName              );
         ttToolTips.SetToolTip ( bttnApplyCurrent, "Set source for this visualizer to " + src.DisplayName              );
         ttToolTips.SetToolTip ( bttnApplyMatching, "Set source for visualizers using " + strCurrent + " to " + src.DisplayName );
         ttToolTips.SetToolTip ( lblSource,        "Set source for this visualizer to " + src.DisplayName              );
         }

      public event EventHandler ApplyAll;
      public event EventHandler ApplyMatching;

      /// <summary>
      /// Subscribers to Click therefore handle the "this visualizer only" choice, from either the
      /// label or bttnApplyCurrent.
      /// </summary>
      private void lblSource_Click ( object sender, EventArgs e )
      {
         OnClick ( e );
         }

      /// <summary>
      /// The label and all three buttons share this handler, so hovering over any of them
      /// highlights the label the way a menu item is highlighted.
      /// </summary>
      private void lblSource_MouseEnter ( object sender, EventArgs e )
      {
         lblSource.BackColor = ProfessionalColors.MenuItemSelected;
         }

      private void lblSource_MouseLeave ( object sender, EventArgs e )
      {
         lblSource.BackColor = ProfessionalColors.ToolStripDropDownBackground;
         }

      private void bttnApplyMatching_Click ( object sender, EventArgs e )
      {
         EventHelper.Dispatch ( ApplyMatching, this );
         }

      private void bttnApplyAll_Click ( object sender, EventArgs e )
      {
         EventHelper.Dispatch ( ApplyAll, this );
         }

      private void bttnApplyCurrent_Click ( object sender, EventArgs e )
      {
         OnClick ( e );
         }
      }
   }
