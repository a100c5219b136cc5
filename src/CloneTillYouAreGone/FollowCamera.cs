/*
 * Drives the end-of-round camera. An Animator moves the camera until ZoomToPlayer hands control to
 * LateUpdate. LateUpdate then turns toward the winner and closes in, while depth of field blends
 * from the wide values set in Awake toward close-up values. A helper object created in
 * ZoomToPlayer serves as the look target and is eased toward the winner, so the view pans instead
 * of snapping. Reset gives transform control back to the Animator.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

namespace CloneTillYouAreGone
{
    public class FollowCamera : MonoBehaviour
    {
        public float speed;
        private Player winner;

        private GameObject goLerp;
        private PostProcessingBehaviour ppBehaviour;
        private DepthOfFieldModel depthOfFieldModel;
        private float originFocusDistance  = 23f;
        private float originAperture = 0.1f;
        private float originFocalLength = 34f;

        private float focusDistance = 3.5f;
        private float aperture = 0.2f;
        private float focalLength = 16f;

        void Awake()
        {
            ppBehaviour = GetComponent<PostProcessingBehaviour>();
            depthOfFieldModel = ppBehaviour.profile.depthOfField;
            // The settings are read into a local, changed and assigned back as a whole, because
            // editing the local copy alone would not reach the profile.
            var settings = depthOfFieldModel.settings;
            settings.aperture = originAperture;
            settings.focalLength = originFocalLength;
            settings.focusDistance = originFocusDistance;
            depthOfFieldModel.settings = settings;
        }

        public void ZoomToPlayer(Player winner)
        {
            this.winner = winner;
            // The look target starts 6 units straight ahead, so the first LookAt keeps the current
            // view and the turn toward the winner eases in.
            goLerp = new GameObject();
            GetComponent<Animator>().enabled = false;
            goLerp.transform.position = transform.position+ transform.forward*6f;
        }

        private void LateUpdate()
        {
            if (winner == null)
            {
                return;
            }
            var settings = depthOfFieldModel.settings;
            // Lerp by Time.deltaTime closes that fraction of the remaining gap each frame, about
            // 1.7 percent at 60 fps, so values approach the close-up targets without quite
            // reaching them.
            settings.aperture = Mathf.Lerp(settings.aperture, aperture, Time.deltaTime);
            settings.focalLength = Mathf.Lerp(settings.focalLength, focalLength, Time.deltaTime);
            settings.focusDistance = Mathf.Lerp(settings.focusDistance, focusDistance, Time.deltaTime);

            depthOfFieldModel.settings = settings;

            goLerp.transform.position = Vector3.Lerp(goLerp.transform.position, winner.transform.position, Time.deltaTime);

            transform.LookAt(goLerp.transform);
            var distance = Vector3.Distance(transform.position, winner.transform.position);
            // The camera steps forward by speed each frame only while it is more than 7 units from
            // the winner. It is also held at height 1 or above.
            if (distance > 7f)
            {
                transform.position = transform.position + transform.forward * speed;
                if (transform.position.y < 1f)
                {
                    var v = transform.position;
                    v.y = 1f;
                    transform.position = v;
                }
            }
        }

        internal void Reset()
        {
            GetComponent<Animator>().enabled = true;

        }
    }
}
