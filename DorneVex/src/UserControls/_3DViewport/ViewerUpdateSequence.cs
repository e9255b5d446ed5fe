namespace DorneVex.UserControls._3DViewport;

/// <summary>
/// Counts the frames rendered since the scene last changed: a re-render is complete once
/// MinimumRenderCount frames have been rendered after the latest change, and is reported once.
/// </summary>
internal class ViewerUpdateSequence
{
    private int _framesLeft;

    public int MinimumRenderCount { get; set; } = 1;

    public bool IsPending => _framesLeft > 0;

    /// <summary>Starts counting again; a change during a count restarts it.</summary>
    public void SceneChanged()
    {
        _framesLeft = Math.Max(1, MinimumRenderCount);
    }

    /// <summary>True for the frame that completes the re-render, false for every other frame.</summary>
    public bool FrameRendered()
    {
        if (_framesLeft == 0) return false;

        _framesLeft--;
        return _framesLeft == 0;
    }
}
