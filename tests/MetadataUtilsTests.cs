/*
 * Checks MetadataUtils, a key-value store that extension methods create, find and remove per game
 * object or component. A component can share its game object's store or keep its own, and two
 * Metadata objects can share one store. Stores of objects in a scene are dropped when that scene
 * unloads.
 */
using com.github.valrovia.MetadataUtils.Extensions;
using com.github.valrovia.MetadataUtils.Objects;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests;

public class MetadataUtilsTests
{
    /// <summary>
    /// Load has an empty body; calling it runs Loader's static constructor the first time, so the
    /// game and plugins are started before any test here.
    /// </summary>
    public MetadataUtilsTests() => Loader.Load();

    [Fact]
    public void LoaderStartsThePluginWhichLogsItHasAwoken()
    {
        Assert.Contains(Loader.Log, line => line.EndsWith("MetadataUtils has awoken!"));
        Assert.True(BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("com.github.valrovia.MetadataUtils"));
    }

    [Fact]
    public void GameObjectMetadataIsCreatedFoundAndRemoved()
    {
        var crate = new GameObject("crate");
        Assert.False(crate.TryGetMetadata(out _));

        // GetOrCreateMetadata creates the store on first use; the TryGetMetadata below then finds
        // the same one.
        crate.GetOrCreateMetadata().Set("owner", "alice");

        Assert.True(crate.TryGetMetadata(out Metadata metadata));
        Assert.Equal("alice", metadata.Get<string>("owner"));
        Assert.True(crate.RemoveMetadata());
        Assert.False(crate.HasMetadata());
    }

    [Fact]
    public void ComponentKeyIsItsGameObjectOrItself()
    {
        var crate = new GameObject("crate");
        Transform component = crate.transform;

        component.GetOrCreateMetadata().Set("shared", 1);
        // With targetGameObject false the Transform gets a store of its own; by default the
        // component uses its game object's store.
        component.GetOrCreateMetadata(targetGameObject: false).Set("own", 2);

        Assert.Equal(1, crate.GetOrCreateMetadata().Get<int>("shared"));
        Assert.False(crate.GetOrCreateMetadata().Has("own"));
        Assert.True(component.TryGetMetadata(out Metadata own, targetGameObject: false));
        Assert.Equal(2, own.Get<int>("own"));
        Assert.True(component.RemoveMetadata(targetGameObject: false));
        // After removing the component's own store, the default lookup still finds the game
        // object's store holding "shared".
        Assert.True(component.HasMetadata());
    }

    [Fact]
    public void TypedTryGetFailsOnAnotherTypeAndGetFallsBack()
    {
        var metadata = new Metadata(default);
        metadata.Set("count", 3);

        Assert.True(metadata.Has("count"));
        // The key exists but holds an int, so a typed TryGet for string fails, and Get with a
        // fallback returns the fallback.
        Assert.False(metadata.TryGet("count", out string _));
        Assert.Equal("none", metadata.Get("count", "none"));
        Assert.True(metadata.Remove("count"));
        // A second Remove of the same key returns false.
        Assert.False(metadata.Remove("count"));
    }

    [Fact]
    public void SetMetadataSharesOneStore()
    {
        var first = new Metadata(default);
        var second = new Metadata(default);
        first.Set("before", true);

        // After this call second shares first's store, so keys set through either show in both.
        // Setting null afterwards does not undo the sharing.
        second.Set(first);
        second.Set("after", true);
        second.Set((Metadata)null);

        Assert.True(second.Get<bool>("before"));
        Assert.True(first.Get<bool>("after"));
    }

    [Fact]
    public void SceneUnloadDropsOnlyThatScenesMetadata()
    {
        var dropped = new GameObject("dropped");
        var kept = new GameObject("kept");
        // Moving the object to the DontDestroyOnLoad scene keeps it, and its metadata, through the
        // scene load below.
        Object.DontDestroyOnLoad(kept);
        dropped.GetOrCreateMetadata().Set("key", 1);
        kept.GetOrCreateMetadata().Set("key", 2);

        SceneManager.LoadScene("Level");

        // The unloaded object is checked through the registry, because the scene load has
        // destroyed the object itself.
        Assert.False(com.github.valrovia.MetadataUtils.Modules.MetadataRegistry.HasMetadata(dropped));
        Assert.True(kept.TryGetMetadata(out Metadata metadata));
        Assert.Equal(2, metadata.Get<int>("key"));
    }
}
