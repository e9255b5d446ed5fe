/*
 * Checks that ViewerUpdateSequence reports completion once enough frames have rendered since the
 * last scene change.
 */
using DorneVex.UserControls._3DViewport;
using Xunit;

namespace Tests.DorneVex;

public class UiViewportTests
{
    [Fact]
    public void ViewerUpdateCompletesOnceAfterTheMinimumFramesSinceTheLastChange()
    {
        var sequence = new ViewerUpdateSequence { MinimumRenderCount = 3 };

        sequence.SceneChanged();
        var beforeChange = new[] { sequence.FrameRendered(), sequence.FrameRendered() };
        // The second SceneChanged restarts the count, so with MinimumRenderCount 3 the third frame
        // after it returns true, the fourth returns false and nothing is left pending.
        sequence.SceneChanged();
        var afterChange = new[] { sequence.FrameRendered(), sequence.FrameRendered(), sequence.FrameRendered(), sequence.FrameRendered() };

        Assert.Equal(new[] { false, false }, beforeChange);
        Assert.Equal(new[] { false, false, true, false }, afterChange);
        Assert.False(sequence.IsPending);
    }
}
