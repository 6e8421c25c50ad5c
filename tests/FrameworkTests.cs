/*
 * Tests of notification subscriptions, version string comparison and device-language detection,
 * each on a fresh run from the base class.
 */
using System;
using System.Collections.Generic;
using PeldeLix.Module.Language;
using PeldeLix.Module.Notification;
using PeldeLix.Module.Patching;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class FrameworkTests : GameTest
{
    [Fact]
    public void NotificationKeyIsBoundToItsFirstType()
    {
        NotificationCenter.Default.Subscribe<int>("score", v => { });
        // Once 'score' carries int, subscribing to it with string throws.
        Assert.Throws<Exception>(() => NotificationCenter.Default.Subscribe<string>("score", v => { }));
    }

    [Fact]
    public void SubscribersAreCalledInReverseOrderAndDroppedWithTheirObject()
    {
        var calls = new List<string>();
        var target = new GameObject("Listener");
        NotificationCenter.Default.Subscribe<int>("hit", v => calls.Add("first " + v));
        NotificationCenter.Default.SubscribeUntilDestroy<int>("hit", target, v => calls.Add("second " + v));
        NotificationCenter.Default.SetValueAndForceNotify("hit", 1);
        UnityEngine.Object.Destroy(target);
        Engine.Step();
        NotificationCenter.Default.SetValueAndForceNotify("hit", 2);
        // The later subscriber is called first, and once its object is destroyed and a step passes
        // it gets no further values.
        Assert.Equal(new[] { "second 1", "first 1", "first 2" }, calls);
    }

    [Theory]
    [InlineData("1.2", "1.2", 0)]
    [InlineData("1.10", "1.9", 1)]
    [InlineData("1.2", "1.2.0", -1)]
    [InlineData(null, "1.0", -1)]
    public void VersionsCompareByNumberThenLength(string a, string b, int expected)
    {
        // Parts compare as numbers, so 1.10 is above 1.9; with equal parts the shorter string is
        // smaller, and null ranks below 1.0.
        Assert.Equal(expected, PatchingApplier.CompareVersionString(a, b));
    }

    [Fact]
    public void LanguageFollowsTheDeviceAndFallsBackToEnglish()
    {
        string saved = Environment.GetEnvironmentVariable("LANGUAGE");
        try
        {
            Environment.SetEnvironmentVariable("LANGUAGE", "fr_FR");
            Assert.Equal("fr", LanguageConverter.GetSystemLanguageFormated());
            Environment.SetEnvironmentVariable("LANGUAGE", "de_DE");
            Assert.Equal("de", LanguageConverter.GetSystemLanguageFormated());
            // The LANGUAGE variable sets the device language; GetSystemLanguageFormatedForBack
            // falls back to en for German while the plain form gives de.
            Assert.Equal("en", LanguageConverter.GetSystemLanguageFormatedForBack());
        }
        finally
        {
            // The previous value is restored so later tests see the original environment.
            Environment.SetEnvironmentVariable("LANGUAGE", saved);
        }
    }
}
