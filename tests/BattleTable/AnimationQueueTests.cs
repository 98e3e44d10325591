/*
 * Checks that an animation added after another waits for it to end, and that the table's
 * all-finished event fires once, after the last animation.
 */
using Example;
using Game;
using Game.BattleTable;
using TouhouCardEngine;
using UnityEngine;
using Xunit;

namespace Tests.BattleTable
{
    /// <summary>
    /// The table's animation queue plays its groups in order: a group waits for the groups before
    /// it unless they let it go on.
    /// </summary>
    public class AnimationQueueTests
    {
        [Fact]
        public void LaterAnimationWaitsForEarlierOne()
        {
            var root = new GameObject("BattleTableManager");
            try
            {
                BattleTableManager table = TableScene.build(root);
                var main = new GameObject("Main");
                main.SetActive(false);
                table.setGame(main.AddComponent<MainManager>(), new CardEngine(), null);
                TableCard card = table.table.CardTemplate.GetComponent<TableCard>();
                Transform target = table.table.CenterDisplayTransform;
                // Moved off the origin, so the card's arrival can be told apart from where it
                // starts.
                target.position = new Vector3(3, 0, 0);
                table.addAnim(new WaitAnim(1));
                table.addAnim(new CardTransAnim(card, target, Vector3.one * 2, table.cardShowCurve));
                int finished = 0;
                table.onAllAnimsFinished += () => finished++;

                // After 50 frames the wait still holds: the card has not moved and no finish is
                // reported. Thirty more frames let the move run to its end.
                HostLoop.runFrames(50);
                // Assert.Equal compares through IEquatable, which is exact per component, not the
                // loose == of the vector type.
                Assert.Equal(Vector3.zero, card.transform.position);
                Assert.Equal(0, finished);
                HostLoop.runFrames(30);
                Assert.Equal(target.position, card.transform.position);
                Assert.Equal(Vector3.one * 2, card.transform.localScale);
                Assert.Equal(1, finished);
            }
            finally
            {
                Object.DestroyImmediate(root);
            }
        }
    }
}
