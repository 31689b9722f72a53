using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.Consent
{
    /// <summary>
    /// The consent overlay: a background, the question panel with its privacy-policy and accept
    /// buttons, and a waiting indicator. ConsentManager instantiates it from its prefab.
    /// </summary>
    public class ConsentDialog : MonoBehaviour
    {
        public Button PlivacyPolicyButton;
        public Button AcceptButton;

        [SerializeField]
        private GameObject background;
        [SerializeField]
        private GameObject dialog;
        [SerializeField]
        private GameObject indicator;

        //--------------------------------
        //表示
        //--------------------------------
        public void ShowBackgrond()
        {
            background.SetActive(true);
        }

        public void ShowDialog()
        {
            dialog.SetActive(true);
        }

        public void ShowIndicator()
        {
            indicator.SetActive(true);
        }

        //--------------------------------
        //非表示
        //--------------------------------
        public void HideDialog(float duration)
        {
            StartCoroutine(Hide(dialog, duration));
        }

        public void HideIndicator()
        {
            indicator.SetActive(false);
        }

        /// <summary>
        /// The background goes last, so the whole overlay is removed with it.
        /// </summary>
        public void HideBackground(float duration)
        {
            Destroy(gameObject, duration);
        }

        private IEnumerator Hide(GameObject target, float duration)
        {
            yield return new WaitForSeconds(duration);
            target.SetActive(false);
        }
    }
}
