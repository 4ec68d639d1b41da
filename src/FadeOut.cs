/*
 * Fades a white UI Image out over time and then deactivates its GameObject. Pressing Escape skips
 * straight to the hidden state.
 */
using UnityEngine;

    public class FadeOut : MonoBehaviour
    {
        /// <summary>
        /// Alpha lost per second, so a fully opaque image takes 5 seconds to vanish.
        /// </summary>
        private float fadeSpeed = 0.2f;

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            float a = gameObject.GetComponent<UnityEngine.UI.Image>().color.a;

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                a = 0;
            }

            if (a > 0)
            {
                a -= fadeSpeed * Time.deltaTime;
                gameObject.GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, a);
            } else
            {
                gameObject.SetActive(false);
            }
        }
    }
