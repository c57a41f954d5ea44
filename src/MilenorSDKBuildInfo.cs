/*
 * Holds the SDK version as a System.Version, parsed once when the type initializes.
 */
using System;
using UnityEngine;

public class MilenorSDKBuildInfo
{
	public static readonly Version SDKVersion = new Version("1.5.1");
}
