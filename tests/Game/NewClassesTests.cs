/*
 * Checks single game classes built directly in the test, with no host run or save folder. It
 * covers the prefab registry, the result panel, the credits roll, and two geometry helpers. The
 * constructor resets the engine, and xUnit constructs the class anew for each test, so every test
 * starts from a cleared engine. The Engine collection keeps these tests from running at the same
 * time as the host-driven ones.
 */
using ELDEREL;
using Radiant.Boxes;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The engine stand-in is static, so tests that use it run one at a time in this collection.
    /// </summary>
    [Collection("Engine")]
    public class NewClassesTests
    {
        public NewClassesTests()
        {
            Engine.Reset();
        }

        [Fact]
        public void PrefabRegistry_sets_up_the_new_tile_with_its_key_and_finds_a_subclass_component()
        {
            GameObject prefab;
            // The prefab and its child are built inside the scope, which is disposed before
            // Register. The child starts inactive, so the later active check shows the spawned
            // tile's copy was switched on.
            using (Engine.PrefabScope())
            {
                prefab = new GameObject("EdgeTile");
                var oasis = new GameObject("OasisTile");
                oasis.SetActive(false);
                oasis.transform.SetParent(prefab.transform);
                prefab.AddComponent<EdgeTile>().OasisTile = oasis;
            }
            PrefabRegistry.Register(TileType.EdgeTile, prefab);

            // The first type argument is the key's enum type. The second is the component to
            // return, and asking for the base Tile yields the EdgeTile subclass.
            var tile = PrefabRegistry.Instantiate<TileType, Tile>(TileType.EdgeTile);

            Assert.IsType<EdgeTile>(tile);
            Assert.Equal(TileType.EdgeTile, tile.Type);
            Assert.True(tile.OasisTile.activeSelf);
            // The returned tile is on a new object, not on the registered prefab.
            Assert.NotSame(prefab, tile.gameObject);
        }

        [Fact]
        public void PrefabRegistry_keys_of_different_enums_with_the_same_value_are_different()
        {
            // TileType.WhiteTile and BoardObjectType.None share a numeric value. The false result
            // below shows that a key is told apart by its enum type as well as by its value.
            PrefabRegistry.Register(TileType.WhiteTile, new GameObject("WhiteTile"));

            Assert.True(PrefabRegistry.ExistsPrefab(TileType.WhiteTile));
            Assert.False(PrefabRegistry.ExistsPrefab(BoardObjectType.None));
        }

        [Fact]
        public void ResultContainer_shows_the_earned_stars_and_the_optimal_count_until_hidden()
        {
            // A SoundManager with both results snapshots on one mixer is set up alongside the
            // container before ShowResults runs.
            var mixer = new AudioMixer();
            var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
            sound.EffectsResultsSnapshot = new AudioMixerSnapshot { audioMixer = mixer };
            sound.MusicResultsSnapshot = new AudioMixerSnapshot { audioMixer = mixer };
            var results = new GameObject("ResultContainer").AddComponent<ResultContainer>();
            results.Panel = new GameObject("Panel");
            results.Panel.SetActive(false);
            results.Stars = new[] { new GameObject("Star1"), new GameObject("Star2"), new GameObject("Star3") };
            results.OptimalTokenCountText = new GameObject("OptimalCount").AddComponent<Text>();

            // Traced: the first argument, 2, turns on Star1 and Star2 and leaves Star3 off. The
            // second, 5, becomes the optimal count text. The third argument is not checked here.
            results.ShowResults(2, 5, 1);

            Assert.True(results.IsShowing);
            Assert.True(results.Panel.activeSelf);
            Assert.True(results.Stars[0].activeSelf);
            Assert.True(results.Stars[1].activeSelf);
            Assert.False(results.Stars[2].activeSelf);
            Assert.Equal("5", results.OptimalTokenCountText.text);

            results.HideResult();

            Assert.False(results.IsShowing);
            Assert.False(results.Panel.activeSelf);
        }

        [Fact]
        public void CreditsRoll_calls_back_once_at_the_end_of_the_roll_and_hides_itself()
        {
            // The credits window is 200 units high and its content 300, and the roll lasts one
            // second.
            var go = new GameObject("Credits", typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(100, 200);
            go.SetActive(false);
            var credits = go.AddComponent<CreditsRoll>();
            credits.Content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
            credits.Content.sizeDelta = new Vector2(100, 300);
            credits.Content.SetParent(go.transform);
            credits.ScrollTime = 1f;
            var calls = 0;

            // The object is activated only after the component and content are set.
            go.SetActive(true);
            credits.ResetCredits();
            credits.StartScroll(() => calls++);
            // Half of the one-second ScrollTime has passed, so no callback yet.
            Engine.Run(0.5f);

            Assert.Equal(0, calls);

            // 1.5 seconds in total, past the end of the roll: exactly one callback, and the object
            // has hidden itself.
            Engine.Run(1f);

            Assert.Equal(1, calls);
            Assert.False(go.activeSelf);
            // The end height, 500, equals the window's 200 plus the content's 300.
            Assert.Equal(500f, credits.Content.localPosition.y, 3);
        }

        [Fact]
        public void LineCast_gives_the_point_where_the_segment_crosses_the_plane()
        {
            var plane = new Plane(Vector3.up, Vector3.zero);

            // Traced: y runs from -1 to 3, so it reaches 0 a quarter of the way along. That gives
            // x = 1 + 4 × 0.25 = 2.
            var point = BasicFunctions.LineCast(plane, new Vector3(1, -1, 0), new Vector3(5, 3, 0));

            Assert.Equal(2f, point.x, 4);
            Assert.Equal(0f, point.y, 4);
            Assert.Equal(0f, point.z, 4);
        }

        [Fact]
        public void ClipPoly_keeps_the_part_behind_the_plane_with_the_crossing_points()
        {
            // A 2 × 2 square in the y = 0 plane.
            var square = new GenericPoly(new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 0, 2), new Vector3(0, 0, 2));

            // The plane faces +x through x = 1. The kept part is x ≤ 1, which makes the clipped
            // corners (0,0), (1,0), (1,2), (0,2) in x and z, in that order.
            var clipped = GenericPoly.ClipPoly(square, new Plane(Vector3.right, new Vector3(1, 0, 0)));

            Assert.Equal(new[] { 0f, 1f, 1f, 0f }, clipped.vertexList.ConvertAll(v => v.x).ToArray());
            Assert.Equal(new[] { 0f, 0f, 2f, 2f }, clipped.vertexList.ConvertAll(v => v.z).ToArray());
        }
    }
}
