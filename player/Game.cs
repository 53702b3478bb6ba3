/*
 * Drives the game from outside for a text player. Boot resets the world, optionally points the
 * data folder elsewhere, registers the scenes and loads build index 0. Find turns a name, with an
 * optional #N suffix, into a live active object, and Tap and Look both go through it. Tap sends a
 * tap to the first enabled collider at or below that object and then steps once. Look walks active
 * hierarchies into an indented dump whose lines Seen fills with the visible facts of each object.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// What Unity does around the game: starts it from the boot scene, hits objects with taps and
    /// tells what a player would see.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// A fresh world: the scenes in the build, the boot scene loaded and its first frame run.
        /// dataFolder is where progress, preferences and the cloud slot live (null: the default).
        /// </summary>
        public static void Boot(string dataFolder)
        {
            // The reset runs before the folder, the scenes or the load, so everything below is
            // applied to the fresh world and not added on top of the previous one.
            World.Reset();
            // A null folder leaves persistentDataPath as it is; Program passes null when it is
            // started without arguments.
            if (dataFolder != null)
            {
                Application.persistentDataPath = dataFolder;
            }
            // The scenes must be registered before LoadScene(0) can resolve index 0, which
            // Scenes.AddToBuild gives to the Boot builder.
            Scenes.AddToBuild();
            SceneManager.LoadScene(0);
            // One step after the load, so the boot objects exist and have had a frame before the
            // caller looks at them.
            World.Step();
        }

        /// <summary>
        /// The active object of that name; NAME#N is the Nth of several.
        /// </summary>
        public static GameObject Find(string name)
        {
            // Defaults to the first match. On a non-numeric suffix TryParse writes 0 here, the
            // name keeps its '#', and Skip(-1) skips nothing, so "A#x" finds the first object
            // literally named "A#x".
            int index = 1;
            // The last '#' is used, so "a#b#3" looks for the third "a#b". A '#' at position 0 is
            // never a suffix, because hash must be above 0.
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
            {
                name = name.Substring(0, hash);
            }
            // Matches are counted in the order World.Live yields them, inactive ones excluded.
            // "Stars#2" skips one match and takes the second, and the result is null when there
            // are fewer matches than the index.
            return World.Live().Where(go => go.name == name && go.activeInHierarchy).Skip(index - 1).FirstOrDefault();
        }

        /// <summary>
        /// Taps the object's enabled collider, or the first one below it, then runs a frame.
        /// Returns what was hit, or null.
        /// </summary>
        public static GameObject Tap(string name)
        {
            GameObject target = Find(name);
            // The object itself is searched before its children and disabled colliders are passed
            // over, so a parent with a disabled collider still lets an enabled child collider take
            // the tap.
            Collider collider = target == null ? null : target.GetComponentsInChildren<Collider>().FirstOrDefault(c => c.enabled);
            // Either the name matched nothing or no enabled collider was found; no tap is sent and
            // no frame runs.
            if (collider == null)
            {
                return null;
            }
            // The tap goes to the collider's own object, which can be a child of the named one.
            // That object is returned so the caller can print which one was hit.
            World.Tap(collider.gameObject);
            World.Step();
            return collider.gameObject;
        }

        /// <summary>
        /// Recurses to the root first and joins names with '/', e.g. a level button gives
        /// "Chapters/Scrollable/Chapter_0/Levels/Level_0_1".
        /// </summary>
        public static string PathOf(GameObject go)
        {
            return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        /// <summary>
        /// The active objects below NAME, or all of them, each with what would be seen of it.
        /// </summary>
        public static string Look(string name)
        {
            var roots = new List<GameObject>();
            // With a name only that object, chosen with the same #N rule, is dumped; without one
            // every active root is.
            if (name != null)
            {
                GameObject found = Find(name);
                if (found == null)
                {
                    // A message comes back in place of the dump, so the caller prints something
                    // either way.
                    return "nothing active named " + name;
                }
                roots.Add(found);
            }
            else
            {
                roots.AddRange(World.Live().Where(go => go.transform.parent == null && go.activeInHierarchy));
            }

            // A header line with the active scene and target frame rate comes first; every object
            // after it starts on its own line.
            var text = new StringBuilder("scene " + SceneManager.GetActiveScene().name + ", frame rate " + Application.targetFrameRate);
            foreach (GameObject root in roots)
            {
                // Depth 1 indents roots by two spaces, and each level below adds two more.
                Describe(root, 1, text);
            }
            return text.ToString();
        }

        /// <summary>
        /// Appends one line per active object and then recurses through the children in transform
        /// order.
        /// </summary>
        private static void Describe(GameObject go, int depth, StringBuilder text)
        {
            // An inactive object is skipped together with its whole subtree, which keeps hidden
            // dialogs and locked panels out of the dump.
            if (!go.activeInHierarchy)
            {
                return;
            }
            text.Append('\n').Append(' ', depth * 2).Append(go.name);
            foreach (string seen in Seen(go))
            {
                text.Append(" | ").Append(seen);
            }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Describe(go.transform.GetChild(i).gameObject, depth + 1, text);
            }
        }

        /// <summary>
        /// Yields only what differs from a plain object or is visible now; Describe joins the
        /// results with " | ".
        /// </summary>
        private static IEnumerable<string> Seen(GameObject go)
        {
            // Rounded before the modulo, so 359.6 becomes 360 and then 0 and is not reported,
            // while 90.2 reports "turn 90".
            float turn = Mathf.Round(go.transform.localEulerAngles.y) % 360f;
            if (turn != 0f)
            {
                yield return "turn " + turn;
            }
            // An unscaled object gets no scale entry; any other scale is printed with two
            // decimals, e.g. "scale 0.50 0.50 1.00".
            Vector3 scale = go.transform.localScale;
            if (scale != Vector3.one)
            {
                yield return string.Format(CultureInfo.InvariantCulture, "scale {0:F2} {1:F2} {2:F2}", scale.x, scale.y, scale.z);
            }
            TextMesh textMesh = go.GetComponent<TextMesh>();
            // A TextMesh counts only while its MeshRenderer is enabled and its alpha is above
            // 0.05, so a text faded out is not reported.
            if (textMesh != null && go.GetComponent<MeshRenderer>().enabled && textMesh.color.a > 0.05f)
            {
                yield return "text \"" + textMesh.text + "\"";
            }
            Text uiText = go.GetComponent<Text>();
            if (uiText != null && uiText.enabled)
            {
                yield return "text \"" + uiText.text + "\"";
            }
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            // A sprite needs to be enabled, more than faintly opaque and assigned; its colour is
            // appended only when it is tinted away from white.
            if (sprite != null && sprite.enabled && sprite.color.a > 0.05f && sprite.sprite != null)
            {
                yield return "sprite " + sprite.sprite.name + (sprite.color == Color.white ? string.Empty : " " + Colour(sprite.color));
            }
            MeshRenderer mesh = go.GetComponent<MeshRenderer>();
            // Reports the material's "_ColorTop" colour, e.g. for the menu background, unless it
            // is fully clear.
            if (mesh != null && mesh.sharedMaterial != null && mesh.sharedMaterial.GetColor("_ColorTop") != Color.clear)
            {
                yield return "gradient top " + Colour(mesh.sharedMaterial.GetColor("_ColorTop"));
            }
            Camera camera = go.GetComponent<Camera>();
            if (camera != null)
            {
                // The position uses Vector3's own formatting, and the orthographic size is printed
                // with two invariant decimals.
                yield return "camera at " + go.transform.position + " size " + camera.orthographicSize.ToString("F2", CultureInfo.InvariantCulture);
            }
            CanvasGroup fader = go.GetComponent<CanvasGroup>();
            // The alpha of a CanvasGroup, e.g. the scene fader, is reported even at 0, so a
            // transparent fader still shows.
            if (fader != null)
            {
                yield return "alpha " + fader.alpha.ToString("F2", CultureInfo.InvariantCulture);
            }
            ParticleSystem particles = go.GetComponent<ParticleSystem>();
            // Only a system that currently has live particles is listed, with their count.
            if (particles != null && particles.particleCount > 0)
            {
                yield return particles.particleCount + " particles";
            }
            foreach (AudioSource audio in go.GetComponents<AudioSource>().Where(a => a.isPlaying))
            {
                // Prefers lastOneShot over the source's clip and prints "?" when neither is set;
                // every playing source on the object gets its own entry.
                AudioClip clip = audio.lastOneShot ?? audio.clip;
                yield return "playing " + (clip == null ? "?" : clip.name) + " at " + audio.volume.ToString("F2", CultureInfo.InvariantCulture);
            }
            // Only the object's own enabled collider makes it "tappable", although Tap also
            // accepts a collider on a child.
            Collider collider = go.GetComponent<Collider>();
            if (collider != null && collider.enabled)
            {
                yield return "tappable";
            }
        }

        /// <summary>
        /// RGBA with two invariant decimals, e.g. (1, 0.5, 0, 1) gives "colour 1.00 0.50 0.00
        /// 1.00".
        /// </summary>
        private static string Colour(Color c)
        {
            return string.Format(CultureInfo.InvariantCulture, "colour {0:F2} {1:F2} {2:F2} {3:F2}", c.r, c.g, c.b, c.a);
        }
    }
}
