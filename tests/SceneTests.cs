/*
 * Checks scene behaviours driven by the player loop: collision messages, object searches, rotation
 * and frame waits. Each test starts from an empty scene through SceneTest.
 */
using System.Collections;
using Moon;
using UnityEngine;
using Xunit;

public class SceneTests : SceneTest
{
    [Fact]
    public void CollisionMessageReachesTheDelegate()
    {
        var handler = new GameObject("body").AddComponent<CollisionEventHandler>();
        Collision received = null;
        handler.CollisionEnterEvent = c => received = c;

        var collision = new Collision();
        // SendMessage calls OnCollisionEnter by name, and the handler must pass the same Collision
        // on to its delegate.
        handler.gameObject.SendMessage("OnCollisionEnter", collision);

        Assert.Same(collision, received);
    }

    [Fact]
    public void FindObjectsWrapperFindsByTypeNameAndUnderInternalGame()
    {
        var root = new GameObject("to_delete");
        var outside = new GameObject("outside").AddComponent<Rigidbody>();
        outside.transform.SetParent(root.transform);
        var game = new GameObject("__internal_game");
        game.transform.SetParent(root.transform);
        var level = new GameObject("level");
        level.transform.SetParent(game.transform);
        var body = new GameObject("body").AddComponent<Rigidbody>();
        body.transform.SetParent(level.transform);

        // Both Rigidbodies in the scene are found, while the lookup by name and the fast search
        // must land on the objects under __internal_game, not on outside.
        Assert.Equal(2, FindObjectsWrapper.FindObjectsOfType<Rigidbody>().Length);
        Assert.Same(level, FindObjectsWrapper.Find("level"));
        Assert.Same(body, FindObjectsWrapper.FindSceneObjectOfTypeFast<Rigidbody>());

        // All objects: inactive ones and prefab assets too.
        new GameObject("inactive", typeof(Rigidbody)).SetActive(false);
        UnityEditor.PrefabUtility.SaveAsPrefabAsset(new GameObject("prefab", typeof(Rigidbody)), "Assets/body.prefab");
        // FindObjectsOfTypeAll also counts the inactive body and the prefab asset, which has left
        // the scene, giving 4, while FindObjectsOfType stays at 2.
        Assert.Equal(4, FindObjectsWrapper.FindObjectsOfTypeAll<Rigidbody>().Length);
        Assert.Equal(4, FindObjectsWrapper.FindObjectsOfTypeAll(typeof(Rigidbody)).Length);
        Assert.Equal(2, FindObjectsWrapper.FindObjectsOfType<Rigidbody>().Length);
    }

    [Fact]
    public void RotateAnimationTurnsItsTargetEachFrame()
    {
        var rotator = new GameObject("rotator").AddComponent<RotateAnimation>();
        rotator.TargetTransform = new GameObject("target").transform;
        rotator.RotationAxis = Vector3.up;
        rotator.RotateSpeed = 90f;

        // One 0.5 s frame at 90 degrees per second turns the target 45 degrees about the up axis.
        PlayerLoop.Play(1, 0.5f);

        Assert.Equal(45f, rotator.TargetTransform.eulerAngles.y, 3);
    }

    private class Waiter : MonoBehaviour
    {
        public bool Done;

        public IEnumerator WaitThree()
        {
            yield return 3.WaitFor();
            Done = true;
        }
    }

    [Fact]
    public void WaitForWaitsThatManyFrames()
    {
        var waiter = new GameObject("waiter").AddComponent<Waiter>();
        waiter.StartCoroutine(waiter.WaitThree());

        // 3.WaitFor() holds the coroutine for three frames: after two it has not finished, and
        // after the third it has.
        PlayerLoop.Play(2, 0.1f);
        Assert.False(waiter.Done);
        PlayerLoop.Play(1, 0.1f);
        Assert.True(waiter.Done);
    }
}
