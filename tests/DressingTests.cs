/*
 * Loads scene 1 and checks its dressing. Quads under the overlay camera are scaled to fill its
 * view in perspective and orthographic mode, and a child inside the near plane is pushed out and
 * sized. The cube shuttles along x, and props get the same colour in two shader slots, with three
 * colours in all. The figure's animator gets an idle index and a speed within set ranges.
 */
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
        var camera = Find("OverlayCamera").transform;
        var near = new GameObject("Near").transform;
        near.parent = camera;
        near.localPosition = new Vector3(0.1f, 0, 0.1f);
        Host.Step(2);

        // Perspective: 5 units away at 60 degrees, 2 * 5 * tan(30) high, times 1080 / 1920 wide.
        var quad = Find("OverlayCamera/Quad").transform;
        AssertAt(new Vector3(3.2476f, 5.7735f, 1), quad.localScale);
        Assert.True(Vector3.Distance(quad.position + quad.forward, camera.position) > 5.9f);
        // Inside the 0.3 near plane: moved 0.33 straight away from the camera, then sized there.
        AssertAt(camera.position + new Vector3(0.1f, 0, 0.1f) * (1 + 0.33f / 0.1414f), near.position);
        // Height 2 * 0.4714 * tan(30) = 0.5443 at its new distance 0.1414 + 0.33, and the width is
        // that times 1080 / 1920.
        AssertAt(new Vector3(0.3062f, 0.5443f, 1), near.localScale);
        Get<Camera>("OverlayCamera").orthographic = true;
        Host.Step(1);
        // Orthographic: 2 * size 5 = 10 high, and 10 * 1080 / 1920 = 5.625 wide.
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
