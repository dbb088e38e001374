/*
 * Starts a half-second MoveTo toward x = 10, finds it partway after 15 frames, then exactly at the
 * target and gone from MoveTo.elements.
 */
using UnityEngine;
using Xunit;

public class AnimationTests : EngineTest
{
	[Fact]
	public void MoveToMovesATransformOverFramesAndSnapsToTheEnd()
	{
		var runner = Make<MoveTo>();
		Transform t = new GameObject("moved").transform;
		runner.StartCoroutine(MoveTo.Run(t, 0.5f, new Vector3(10f, 0f, 0f)));
		EngineLoop.RunFrames(15);
		Assert.InRange(t.localPosition.x, 3f, 7f);
		EngineLoop.RunFrames(30);
		Assert.Equal(new Vector3(10f, 0f, 0f), t.localPosition);
		Assert.False(MoveTo.elements.Contains(t));
	}
}
