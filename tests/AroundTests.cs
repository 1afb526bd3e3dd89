using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host;

/// <summary>Jobs 11 to 20: what goes on around the flow.</summary>
public class AroundTests
{
	[Fact]
	public void TheViewIsLetterboxedOrPillarboxedToSixteenByNine()
	{
		Start("screen 1024 768", "frames 1");
		Rect rect = Get<Camera>("Camera").rect;
		Assert.Equal((0f, 0.125f, 1f, 0.75f), (rect.x, rect.y, rect.width, rect.height));

		Run("screen 2520 1080", "frames 1");
		rect = Get<Camera>("Camera").rect;
		Assert.Equal(0.762f, rect.width, 3);
		Assert.Equal(0.119f, rect.x, 3);
		Assert.Equal((0f, 1f), (rect.y, rect.height));
	}
}
