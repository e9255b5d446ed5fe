/*
 * Drives the edge highlighting of a GAZone that is set as DataContext, through a tab control with
 * one tab per edge. When a new zone arrives, the first tab is selected, that edge is highlighted
 * on the zone, and its solids are passed to ZoneEdgeHighlighted. Moving focus to a different tab
 * clears the zone's highlighting, then highlights and reports the newly selected edge. The button
 * only clears. _selectedIndex records the last highlighted tab, so focus returning to the same tab
 * does nothing. ZoneEdgeHighlightingCleared receives true for a new zone or the button, and false
 * for a tab switch.
 */
using Autodesk.Revit.DB;
using DorneVex.Utils;
using ZenmeTec.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ZenmeTec.View.Controls
{
    public partial class UCZoneInfo : UserControl
    {
     
        /// <summary>
        /// These are plain delegate fields, not events. Each call site checks for null first, so
        /// having no subscriber is allowed.
        /// </summary>
        public Action<List<Solid>> ZoneEdgeHighlighted;
        public Action<bool> ZoneEdgeHighlightingCleared;

        private int _selectedIndex;
     
        public UCZoneInfo()
        {
            InitializeComponent();
            this.DataContextChanged += UCZoneInfo_DataContextChanged;           
        }

        /// <summary>
        /// Subscribers are told to clear before the first edge is highlighted, so nothing from the
        /// previous zone stays on screen.
        /// </summary>
        private void UCZoneInfo_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null && this.DataContext is GAZone)
            {
                ZoneEdgeHighlightingCleared?.Invoke(true);             
                TbCntrl_PanelEdges.SelectedIndex = 0;
                _selectedIndex = TbCntrl_PanelEdges.SelectedIndex;
                GAZone zone = this.DataContext as GAZone;
                zone.HighlightZoneEdge(TbCntrl_PanelEdges.SelectedIndex);
                var edgeSolids =  zone.GetEdgeSolids(TbCntrl_PanelEdges.SelectedIndex);
                ZoneEdgeHighlighted?.Invoke(edgeSolids);
            }
        }

        private void TabControl_GotFocus(object sender, RoutedEventArgs e)
        {
            if(DataContext != null && DataContext is GAZone && sender is TabControl)
            {
                // GotFocus is a bubbling routed event, so focus moving inside the current tab also
                // reaches this handler. The index check stops that from highlighting the same edge
                // again.
                if((sender as TabControl).SelectedIndex == _selectedIndex) { return; }
                GAZone zone = this.DataContext as GAZone;
                zone.ClearZoneEdgeHighlighting();
                ZoneEdgeHighlightingCleared?.Invoke(false);
                zone.HighlightZoneEdge(TbCntrl_PanelEdges.SelectedIndex);
                var edgeSolids = zone.GetEdgeSolids(TbCntrl_PanelEdges.SelectedIndex);
                // The index is updated only after the new edge has been highlighted and its solids
                // fetched.
                _selectedIndex = TbCntrl_PanelEdges.SelectedIndex;           
                ZoneEdgeHighlighted?.Invoke(edgeSolids);
            }
        }

        private void CustomButtonUC_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext != null && this.DataContext is GAZone)
            {
                GAZone zone = this.DataContext as GAZone;
                zone.ClearZoneEdgeHighlighting();
                ZoneEdgeHighlightingCleared?.Invoke(true);
            }
        }
        
    }
}
