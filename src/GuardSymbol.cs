/*
 * Draws an on-screen marker for one guard in immediate-mode GUI: a radar animation whose colour
 * follows the guard's state, a selection circle and the guard's number, all stacked in one 64x64
 * rectangle kept inside the screen. The caller sets g, cam and guardNr and then calls
 * DrawGuardSymbol during each GUI pass, and the radar animations are taken from AssetPool when the
 * object is built. Two private helpers project a transform to GUI coordinates in the same way and
 * draw a texture either rotated toward a screen point or pinned to a circle around the screen
 * centre.
 */
using UnityEngine;

    public class GuardSymbol
    {
        /// <summary>
        /// Reused between calls, and DrawGuardSymbol overwrites its position and size on every
        /// call.
        /// </summary>
        public Rect pos;
        public int guardNr;
        private AnimeTexture animRadarBlue;
        private AnimeTexture animRadarWhite;
        private AnimeTexture animRadarRed;
        /// <summary>
        /// 0 selects the blue radar, 1 the white one and 2 the red one.
        /// </summary>
        private int usingRadar;
        public SecurityGuard g;
        public Camera cam;
        public Font myFont;

        public GuardSymbol()
        {
            animRadarBlue = AssetPool.GuardRadarBlue;
            animRadarWhite = AssetPool.GuardRadarWhite;
            animRadarRed = AssetPool.GuardRadarRed;

        }
        public void DrawGuardSymbol()
        {
            // A null guard draws nothing.
            if (g != null)
            {
                if (g.SeeingPlayer)
                {
                    usingRadar = 2;
                }
                else if (g.GetComponent<NavMeshAgent>().velocity.sqrMagnitude <= 0.2f)
                {
                    // Near-still guards get white; for example a velocity of (0.3, 0, 0.3) has a
                    // squared magnitude of 0.18, which is at most 0.2, so the radar turns white.
                    usingRadar = 1;
                }
                else
                {
                    usingRadar = 0;
                }

                // GetFrame is called only on the animation in use this frame.
                Texture2D tex = usingRadar == 0 ? animRadarBlue.GetFrame() : usingRadar == 1 ? animRadarWhite.GetFrame() : animRadarRed.GetFrame();

                pos.width = 64;
                pos.height = 64;

                Vector2 guardPos;
                Vector3 pos1 = cam.WorldToScreenPoint(g.transform.position);
                // Screen points have their origin at the bottom left, while GUI rectangles use the
                // top left, so y is flipped; on a 1080-pixel-high screen, y = 1000 becomes 80.
                guardPos = new Vector2(pos1.x, Screen.height - pos1.y);

                Vector3 dirToGuard = g.transform.position - cam.transform.position;
                // A negative dot product means the guard is behind the camera, and keeping the
                // unflipped y moves the marker to the opposite vertical half of the screen.
                if (Vector3.Dot(cam.transform.forward, dirToGuard) < 0)
                {
                    //Guard symbol in the back of the camera!
                    //we need it to show it positioned like if it was behind you!
                    guardPos = new Vector2(pos1.x, pos1.y);
                }

                // Centres the 64x64 rectangle on the projected point.
                pos.x = guardPos.x - pos.width / 2;
                pos.y = guardPos.y - pos.height / 2;

                // The four clamps keep the whole marker on screen; with a 1920-pixel-wide screen,
                // a guard projected at x = 10 gives pos.x = -22, which becomes 0, and one at x =
                // 1910 gives 1878, which becomes 1856.
                if (pos.x < 0)
                {
                    pos.x = 0;
                }

                if (pos.y < 0)
                {
                    pos.y = 0;
                }

                if (pos.x + pos.width > Screen.width)
                {
                    pos.x = Screen.width - pos.width;
                }

                if (pos.y + pos.height > Screen.height)
                {
                    pos.y = Screen.height - pos.height;
                }


                // The three layers share one rectangle, so the later textures are painted over the
                // earlier ones.
                GUI.DrawTexture(pos, tex);

                GUI.DrawTexture(pos, !g.isSelected ? AssetPool.GuardCircleInActive : AssetPool.GuardCircleActive);

                // guardNr must be a valid index into NumTextures.
                GUI.DrawTexture(pos, AssetPool.NumTextures[guardNr]);

            }
        }


        /// <summary>
        /// Draw a Texture2D near to the desired Transform
        /// </summary>
        /// <param name="tex">The texture that will enlapse at the desigred Transform position</param>
        /// <param name="g">The Transform to draw the texture near to</param>
        /// <param name="screenLookAt">The screen point the texture is rotated towards</param>
        private void DrawLocalTo(Texture2D tex, Transform g, Vector2 screenLookAt)
        {
            Vector2 pos;
            Vector3 pos1 = cam.WorldToScreenPoint(g.position);
            pos = new Vector2(pos1.x, Screen.height - pos1.y);
            Vector3 dirToGuard = g.position - cam.transform.position;
            if (Vector3.Dot(cam.transform.forward, dirToGuard) < 0)
            {
                //Guard symbol in the back of the camera!
                //we need it to show it positioned like if it was behind you!
                pos = new Vector2(pos1.x, pos1.y);
            }
            // Points from the look-at point toward the target.
            Vector2 a = new Vector2(pos.x - screenLookAt.x, pos.y - screenLookAt.y);
            a.Normalize();
            // Adding 810 keeps the value positive before the modulo, so the result is the
            // direction angle plus 90 within 0 to 359; a direction of (1, 0) gives 810 % 360 = 90,
            // and one of (-1, 0) gives 990 % 360 = 270.
            float angle = (Mathf.Rad2Deg * Mathf.Atan2(a.y, a.x) + 810) % 360;
            // The matrix is saved and then restored after drawing, so the rotation does not apply
            // to later GUI calls.
            Matrix4x4 guiMatrix = GUI.matrix;
            GUIUtility.RotateAroundPivot(angle, new Vector2(pos.x, pos.y));
            GUI.DrawTexture(new Rect(pos.x, pos.y, tex.width, tex.height), tex);
            GUI.matrix = guiMatrix;
        }

        /// <summary>
        /// Returns the rectangle it drew. With limitCircle on and the target within 256 pixels of
        /// the screen centre, nothing is drawn and the returned rectangle is all zeros.
        /// </summary>
        private Rect DrawTextureTo(Texture2D tex, Transform g, bool doRotate = true, float extraRotation = 90, bool limitCircle = true, int circleRadiusPercent = 75)
        {
            Rect pos;
            pos = new Rect();
            Vector3 posB = cam.WorldToScreenPoint(g.position);
            Vector2 posA = new Vector2(posB.x, Screen.height - posB.y);
            Vector3 dirToGuard = g.position - cam.transform.position;
            if (Vector3.Dot(cam.transform.forward, dirToGuard) < 0)
            {
                //Guard symbol in the back of the camera!
                //we need it to show it positioned like if it was behind you!
                posA = new Vector2(posB.x, posB.y);
            }

            if (limitCircle)
            {
                // Offset of the target from the screen centre, normalised to a unit direction; the
                // halves of Screen.width and Screen.height use integer division.
                posB = new Vector2(posA.x - Screen.width / 2, posA.y - Screen.height / 2);

                posB.Normalize();

                float fixedCircle = 256;
                // Only targets outside the fixed circle are drawn, at the point on the circle
                // toward them; on a 1920x1080 screen with the target at (1460, 540), the distance
                // is 500 and the texture centre goes to (1216, 540).
                if (Vector2.Distance(posA, new Vector2(Screen.width / 2, Screen.height / 2)) > fixedCircle)
                {
                    pos.x = Screen.width / 2 + posB.x * fixedCircle;
                    pos.y = Screen.height / 2 + posB.y * fixedCircle;
                    // With the default extraRotation of 90 this matches the angle used in
                    // DrawLocalTo.
                    float angle = (Mathf.Rad2Deg * Mathf.Atan2(posB.y, posB.x) + 720 + extraRotation) % 360;
                    pos.width = tex.width;
                    pos.height = tex.height;
                    Matrix4x4 guiMatrix = GUI.matrix;
                    if (doRotate)
                    {
                        // The rotation pivot is the texture centre, because the half-size shift is
                        // applied after the rotation is set.
                        GUIUtility.RotateAroundPivot(angle, new Vector2(pos.x, pos.y));
                    }
                    pos.x -= tex.width / 2;
                    pos.y -= tex.height / 2;
                    GUI.DrawTexture(pos, tex);
                    GUI.matrix = guiMatrix;
                }
            }
            else
            {
                float unity3DCorrection = 0;

                posB = new Vector2(posA.x - Screen.width / 2, posA.y - Screen.height / 2);
                posB.Normalize();

                float angle = (Mathf.Rad2Deg * Mathf.Atan2(posB.y, posB.x) + 720 + extraRotation + unity3DCorrection) % 360;
                // Keeps the texture centre inside the screen; with a 64-pixel texture on a
                // 1920-pixel screen, posA.x = 1900 fails the first test and gives 1888, and posA.x
                // = 10 gives 32.
                pos.x = (posA.x + tex.width) < Screen.width ? (posA.x > tex.width / 2 ? posA.x : tex.width / 2) : Screen.width - tex.width / 2;
                pos.y = (posA.y + tex.height) < Screen.height ? (posA.y > tex.height / 2 ? posA.y : tex.height / 2) : Screen.height - tex.height / 2;

                pos.width = tex.width;
                pos.height = tex.height;
                Matrix4x4 guiMatrix = GUI.matrix;
                if (doRotate)
                {
                    GUIUtility.RotateAroundPivot(angle, new Vector2(pos.x, pos.y));
                }
                pos.x -= tex.width / 2;
                pos.y -= tex.height / 2;
                GUI.DrawTexture(pos, tex);
                GUI.matrix = guiMatrix;
            }
            return pos;
        }
    }
