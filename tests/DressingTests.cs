using System.Collections.Generic;
using Stubs;
using UnityEngine;
using Xunit;

public class DressingTests : GameTest
{
    [Fact]
    public void SceneDressingSizesQuadsShuttlesTheCubeColoursChildrenAndPicksAnIdle()
    {
        Host.LoadScene(1);
        var cube = Find("Cube").transform;
        float start = cube.position.x;
        Host.Step(2);

        // Perspective: 5 units away at 60 degrees, 2 * 5 * tan(30) high, times 1080 / 1920 wide.
        AssertAt(new Vector3(3.2476f, 5.7735f, 1), Find("OverlayCamera/Quad").transform.localScale);
        Get<Camera>("OverlayCamera").orthographic = true;
        Host.Step(1);
        AssertAt(new Vector3(5.625f, 10, 1), Find("OverlayCamera/Quad").transform.localScale);

        Host.Run(1);
        Assert.Equal(start + 1.05f, cube.position.x, 2);
        Host.Run(2);
        Assert.InRange(cube.position.x, start + 0.9f, start + 1);

        var colours = new HashSet<string>();
        foreach (Transform prop in Find("Props").transform)
        {
            var block = new MaterialPropertyBlock();
            prop.GetComponent<MeshRenderer>().GetPropertyBlock(block);
            Color main = block.GetColor("_MainColor"), ambient = block.GetColor("_AmbinetColor");
            Assert.Equal(main, ambient);
            colours.Add(main.r + " " + main.g + " " + main.b);
        }
        Assert.Equal(3, colours.Count);

        var animator = Get<Animator>("Figure");
        Assert.InRange(animator.GetInteger("Idle"), 1, 2);
        Assert.InRange(animator.speed, 0.5f, 1.5f);
    }
}
