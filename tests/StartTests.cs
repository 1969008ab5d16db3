/*
 * Taps a ground point through the camera and checks the target marker moves there at once and Timo
 * walks there within three seconds.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void TapOnTheGroundWalksTimoThere()
	{
		var c = Cena.Monta();
		Host.Run(2.5f);
		var alvo = new Vector3(-2, 1, 0);
		Program.Tap(c.gm.cam.WorldToScreenPoint(alvo));
		Assert.Equal(alvo.x, c.target.transform.position.x, 1);
		Host.Run(3);
		Assert.True(Vector2.Distance(c.timo.transform.position, alvo) < 0.3f, c.timo.transform.position.ToString());
	}
}
