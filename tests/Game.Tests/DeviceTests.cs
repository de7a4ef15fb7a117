/*
 * Tests device-facing helpers under the test host: how InputManager reads pointer taps and
 * two-finger touches; how PerformanceChecker grades a GPU name supplied through the GAME_GPU_NAME
 * variable; and what PluginManager gives for bundle version and locale.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using VELBEVEX;
using Xunit;

namespace Game.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void InputManagerReadsTapsAndPinchFromTheTouches()
        {
            using (new GameRun())
            {
                var target = new GameObject("target");
                PointerInput.PointerDown(target);
                Assert.True(InputManager.IsBeganSingleTap);
                Assert.True(InputManager.IsSingleTap);
                // Stepping a frame between down and up lets the release be seen on its own frame.
                EngineHost.Step();
                PointerInput.PointerUp(target);
                Assert.True(InputManager.IsEndSingleTap);

                Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100) }, new Touch { fingerId = 1, position = new Vector2(400, 500) });
                Assert.True(InputManager.IsDoubleTap);
                // The touches are 300 apart in x and 400 in y, so the distance is sqrt(300² +
                // 400²) = 500, checked to three decimals.
                Assert.Equal(500f, InputManager.DoubleDistance, 3);
                // With two fingers down, no single-finger position is given, so it reads zero.
                Assert.Equal(Vector2.zero, InputManager.SinglePosition);
            }
        }

        [Theory]
        [InlineData("Adreno (TM) 640", Spec.High)]
        [InlineData("Adreno (TM) 530", Spec.Medium)]
        [InlineData("Adreno (TM) 405", Spec.Low)]
        [InlineData("PowerVR Rogue", Spec.Low)]
        public void PerformanceCheckerClassesTheGpu(string gpu, Spec expected)
        {
            using (new GameRun())
            {
                Environment.SetEnvironmentVariable("GAME_GPU_NAME", gpu);
                // The finally clears the variable so that later tests read no GPU name.
                try { Assert.Equal(expected, PerformanceChecker.GetSpec()); }
                finally { Environment.SetEnvironmentVariable("GAME_GPU_NAME", null); }
            }
        }

        [Fact]
        public void PluginManagerGivesTheBundleVersionAndTheLocaleCountry()
        {
            using (new GameRun())
            {
                Assert.Equal(Application.version, PluginManager.GetBundleVersion());
                Assert.Equal(AndroidDevice.Country, PluginManager.GetLocale());
                // SDK level 23 takes the other branch of the locale lookup, which must give the
                // same country. The finally sets the level back to 30.
                AndroidDevice.SdkInt = 23;
                try { Assert.Equal(AndroidDevice.Country, PluginManager.GetLocale()); }
                finally { AndroidDevice.SdkInt = 30; }
            }
        }
    }
}
