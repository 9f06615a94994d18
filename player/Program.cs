using System;
using UnityEngine;

// The start: registers the two scenes and runs the player loop on the typed commands of standard input.
public static class Program
{
	public static void Main()
	{
		Host.RegisterScene(0, MenuScene.Build);
		Host.RegisterScene(1, ModelScene.Build);
		Host.Run(Console.In);
	}
}
