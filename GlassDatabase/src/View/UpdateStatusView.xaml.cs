/*
 * Displays a list of update status objects: assigning UpdateStatus stores the list and hands it
 * straight to statusList as its items source, replacing any earlier list.
 */
#region Namespaces

using System.Collections.Generic;
using System.Windows;
using DorneVex.Base;
using Common_Revit.Objects;

#endregion

namespace GlassDatabase.View;

public partial class UpdateStatusView : WindowBase {
    List<UpdateRevitStatusObject> _updateStatus;

    public List<UpdateRevitStatusObject> UpdateStatus {
        get => _updateStatus;
        set {
            _updateStatus = value;
            statusList.ItemsSource = value;
        }
    }

    public UpdateStatusView() {
        InitializeComponent();
    }
}
