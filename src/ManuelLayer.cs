/*
 * Provides a screen layer with depth constants, background particles, a left face that slides in
 * and out with a speech balloon, a white flash and a screen shake. Init must run first, because it
 * finds the face transform and creates the balloon that the face and dialog coroutines use. The
 * coroutines yield their movement steps so callers can wait for each to end, and a shared flag
 * stops shakes from overlapping.
 */
using UnityEngine;
using System.Collections; // required for Coroutines
using System.Collections.Generic;

public class ManuelLayer : MonoBehaviour
{
    public AudioClip SFX_card_fall;
    protected float pairsFallDuration = 1.0f;
    protected float pairsEnterDuration = 0.8f;
    protected float zPairsBG = 0.0f;
    protected float zPairsBGParticles = -2.0f;
    protected float zPairsUI = -4.0f;
    protected float zPairsPinyata = -5.0f;
    protected float zPairsInactiveCard = -5.0f;
    protected float zPairsActiveCard = -6.0f;
    protected float zPairsMultiplier = -10.0f;
    protected float zPairsParticles = -15.0f;
    private float zPairsFaces = -20.0f;
    protected float zPairsGoldCounter = -25.0f;
    protected float zPairsTokenCounter = -30.0f;
    protected float zPairsPinyataItems = -30.0f;
    protected float zPairsAuras = -45.0f;
    private float zPairsDebug = -50.0f;
    private float pairsShakes = 3.0f;
    private float pairsShakeTime = 0.2f;
    private float pairsShakeMovement = 6.0f;

    private float pairsFaceMovementDuration = 0.18f;
    private float pairsFaceMovementElasticOffset = 6.0f;
    private float pairsFaceHideDelay = 0.2f;
    private float pairsInterDialogDelay = 0.1f;
    private float pairsDialogFadeDuration = 0.2f;

    private float faceWitdth = 570.0f; // Pixel offset of the face horitzontal size

    /// <summary>
    /// Set during a shake; a ShakeScreen call while it is set ends at once without moving, so
    /// offsets never stack.
    /// </summary>
    bool shake_active = false;

    Transform leftFace = null;
    protected Balloon leftBalloon = null;

    /// <summary>
    /// Tags both InputManager and this object "Layer". The particle positions are world coordinates
    /// set before parenting, placed at x = ±1100 and z = -2. The balloon is parented, raised to the
    /// faces' z, made unclickable and hidden at once.
    /// </summary>
    public void Init()
    {
        InputManager.actualTag = "Layer";
        gameObject.tag = "Layer";

        // Face
        leftFace = null;
        leftBalloon = null;

        leftFace = transform.Find("face");

        GameObject particlesA = CacheManager.GetThis().GetFromCache("pairs_background_a", "particles");
        particlesA.transform.position = new Vector3(-1100, 0, zPairsBGParticles);
        particlesA.transform.parent = transform;

        GameObject particlesB = CacheManager.GetThis().GetFromCache("pairs_background_b", "particles");
        particlesB.transform.position = new Vector3(1100, 0, zPairsBGParticles);
        particlesB.transform.parent = transform;

        leftBalloon = Balloon.CreateBalloon(Balloon.Type.Up, false, string.Empty);
        leftBalloon.transform.parent = transform;
        PositionUtilities.SetZ(leftBalloon.transform, zPairsFaces);
        leftBalloon.DeactivateCollider();
        leftBalloon.Hide(true);
    }

    /// <summary>
    /// Slides the face in two legs with z kept: to x = -340 - 570 = -910 over 0.12 s, then to -680
    /// over 0.06 s.
    /// </summary>
    protected IEnumerator ShowLeftFace()
    {
        if (leftFace != null)
        {
            PositionUtilities.SetZ(leftFace, zPairsFaces);
        }

        AudioManager.PlaySound(SFX_card_fall);

        yield return StartCoroutine(MoveTo.Run(leftFace, pairsFaceMovementDuration * 2.0f / 3.0f, new Vector3(-340.0f - faceWitdth, 0, leftFace.position.z), MoveTo.Movement.Lineal));

        yield return StartCoroutine(MoveTo.Run(leftFace, pairsFaceMovementDuration * 1.0f / 3.0f, new Vector3(-340 - 340, 0, leftFace.position.z), MoveTo.Movement.Lineal));
    }

    /// <summary>
    /// Reverses the entry: to -680 - 285 = -965 over 0.06 s, then to -1250 over 0.12 s, then waits
    /// 0.2 s.
    /// </summary>
    protected IEnumerator HideLeftFace()
    {
        AudioManager.PlaySound(SFX_card_fall);
        yield return StartCoroutine(MoveTo.Run(leftFace, pairsFaceMovementDuration * 1.0f / 3.0f, new Vector3(-340.0f - 340 - faceWitdth / 2.0f, 0, leftFace.position.z), MoveTo.Movement.Lineal));
        yield return StartCoroutine(MoveTo.Run(leftFace, pairsFaceMovementDuration * 2.0f / 3.0f, new Vector3(-340.0f - 340 - faceWitdth, 0, leftFace.position.z), MoveTo.Movement.Lineal));
        yield return new WaitForSeconds(pairsFaceHideDelay);
    }

    protected void SetLeftDialogString(string text)
    {
        leftBalloon.SetText(text);
    }

    /// <summary>
    /// Call SetLeftDialogString first; the balloon shows after a 0.1 s gap.
    /// </summary>
    protected IEnumerator ShowLeftDialog()
    {
        yield return new WaitForSeconds(pairsInterDialogDelay);
        leftBalloon.Show(false, false);
    }

    /// <summary>
    /// Waits out the 0.2 s fade, so the next dialog does not overlap it.
    /// </summary>
    protected IEnumerator HideLeftDialog()
    {
        leftBalloon.Hide();
        yield return new WaitForSeconds(pairsDialogFadeDuration);
    }

    /// <summary>
    /// Lays a white layer above the highest child, and after 0.1 s starts a 0.2 s fade to 0 without
    /// waiting, so this coroutine ends before the fade does.
    /// </summary>
    public IEnumerator WhiteScreen()
    {
        GameObject layerColor = LayerColor.Run(transform, Color.white, PositionUtilities.ZOrderOfHighestChildren(transform), 0.05f, -1.0f);
        yield return new WaitForSeconds(0.1f);

        StartCoroutine(FadeTo.GetThis().Run(layerColor.transform, 0.2f, 0.0f));
    }

    public void ShakeScreen(float speed = 1)
    {
        StartCoroutine(ShakeScreenIE(1));
    }
    /// <summary>
    /// With a time of 0.2, a movement of 6 and three shakes, the layer moves -6 over 0.05 s, then
    /// two cycles of +12 and -12 at 0.1 s each, then +6 over 0.05 s. That is 0.5 s in all with no
    /// net offset.
    /// </summary>
    private IEnumerator ShakeScreenIE(float speed)
    {
        if (!shake_active)
        {
            shake_active = true;
            yield return StartCoroutine(MoveBy.Run(transform, pairsShakeTime / (4.0f * speed), new Vector3(-pairsShakeMovement, 0, 0)));
            for (int i = 0; i < pairsShakes - 1; i++)
            {
                yield return StartCoroutine(MoveBy.Run(transform, pairsShakeTime / (2.0f * speed), new Vector3(2 * pairsShakeMovement, 0, 0)));
                yield return StartCoroutine(MoveBy.Run(transform, pairsShakeTime / (2.0f * speed), new Vector3(-2 * pairsShakeMovement, 0, 0)));
            }
            yield return StartCoroutine(MoveBy.Run(transform, pairsShakeTime / (4.0f * speed), new Vector3(pairsShakeMovement, 0, 0)));
            shake_active = false;
        }
    }
}
