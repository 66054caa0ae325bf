using System;
using UnityEngine;

/// <summary>
/// One bit per RuntimePlatform, at 1L &lt;&lt; value, as RuntimePlatformExtensions.ToPlatformMask builds it.
/// </summary>
[Flags]
public enum Platforms : long
{
	OSXEditor = 1L << (int)RuntimePlatform.OSXEditor,
	OSXPlayer = 1L << (int)RuntimePlatform.OSXPlayer,
	WindowsPlayer = 1L << (int)RuntimePlatform.WindowsPlayer,
	WindowsEditor = 1L << (int)RuntimePlatform.WindowsEditor,
	IPhonePlayer = 1L << (int)RuntimePlatform.IPhonePlayer,
	Android = 1L << (int)RuntimePlatform.Android,
	LinuxPlayer = 1L << (int)RuntimePlatform.LinuxPlayer,
	LinuxEditor = 1L << (int)RuntimePlatform.LinuxEditor,
	WebGLPlayer = 1L << (int)RuntimePlatform.WebGLPlayer,
	AllPlatforms = ~0L
}
