/*
 * Bends TextMeshPro text along an AnimationCurve by lifting each visible character's quad by the
 * curve value and tilting it to the curve's slope. In Warp mode Start launches a coroutine that
 * redoes this whenever the text, CurveScale or the curve's second key value changes, and
 * ForceCurveTextUpdate does a single pass on demand. Both paths rebuild the mesh with rendering
 * suppressed, edit the vertex arrays in place and upload them with UpdateVertexData.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class VertexAttributeModifier : MonoBehaviour
{
    public enum AnimationMode
    {
        VertexColor,
        UiVertexColor,
        Wave,
        Jitter,
        Warp,
        Dangling,
        Reveal
    }

    private struct VertexAnim
    {
        public float angleRange;
        public float angle;
        public float speed;
    }

    // Public Fields
    public AnimationMode MeshAnimationMode = AnimationMode.Wave;
    /// <summary>
    /// Default shape is zero at both ends and the middle and rises to 2 at 0.25 and 0.75, giving
    /// two humps.
    /// </summary>
    public AnimationCurve VertexCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 2), new Keyframe(0.5f, 0), new Keyframe(0.75f, 2), new Keyframe(1, 0));

    public float AngleMultiplier = 1;
    public float SpeedMultiplier = 1;
    /// <summary>
    /// Multiplies every curve height, so 0 leaves the text flat.
    /// </summary>
    public float CurveScale = 1;

    private TMP_TextInfo m_textInfo;
    private TMP_Text m_TextComponent;

    void Awake()
    {
        m_TextComponent = gameObject.GetComponent<TMP_Text>();
        // Forces centre alignment on the text whenever this component wakes.
        m_TextComponent.alignment = TextAlignmentOptions.Center;
    }

    void Start()
    {
        m_TextComponent.ForceMeshUpdate();

        // Only Warp starts anything; Wave and the other modes leave the text as laid out.
        switch (MeshAnimationMode)
        {
            case AnimationMode.Wave:
                break;
            case AnimationMode.Warp:
                StartCoroutine(AnimateVertexPositionsIII());
                break;
        }
    }

    AnimationCurve CopyAnimationCurve(AnimationCurve curve)
    {
        // Makes a separate curve with the same keys, so later edits to VertexCurve can be detected
        // by comparing against it.
        return new AnimationCurve { keys = curve.keys };
    }

    // Animate vertex positions of the text object using a curve.
    IEnumerator AnimateVertexPositionsIII()
    {
        VertexCurve.preWrapMode = WrapMode.Once;
        VertexCurve.postWrapMode = WrapMode.Once;

        m_TextComponent.havePropertiesChanged = true;
        float old_CurveScale = CurveScale;
        AnimationCurve old_curve = CopyAnimationCurve(VertexCurve);

        while (true)
        {
            // Only the value of key 1 is compared, so edits to other keys alone do not trigger a
            // redraw; with no change the coroutine waits one frame.
            if (!m_TextComponent.havePropertiesChanged && old_CurveScale == CurveScale && old_curve.keys[1].value == VertexCurve.keys[1].value)
            {
                yield return null;
                continue;
            }

            old_CurveScale = CurveScale;
            old_curve = CopyAnimationCurve(VertexCurve);

            // Rebuilds the mesh from the current text without drawing it, giving unbent vertices
            // before the bend is applied.
            m_TextComponent.renderMode = TextRenderFlags.DontRender;
            m_TextComponent.ForceMeshUpdate();

            TMP_TextInfo textInfo = m_TextComponent.textInfo;
            int characterCount = textInfo.characterCount;

            if (characterCount == 0)
            {
                // Empty text skips the vertex pass and goes straight back to the change check.
                continue;
            }

            float boundsMinX = m_TextComponent.bounds.min.x;
            float boundsMaxX = m_TextComponent.bounds.max.x;

            for (int i = 0; i < characterCount; i++)
            {
                if (!textInfo.characterInfo[i].isVisible)
                {
                    continue;
                }

                int vertexIndex = textInfo.characterInfo[i].vertexIndex;
                int materialIndex = textInfo.characterInfo[i].materialReferenceIndex;

                Vector3[] vertices = textInfo.meshInfo[materialIndex].vertices;

                // The midpoint of vertices 0 and 2 gives the glyph's horizontal centre, paired
                // with its baseline; subtracting it puts that point at the origin so the rotation
                // turns the glyph about it.
                Vector3 offsetToMidBaseline = new Vector2((vertices[vertexIndex + 0].x + vertices[vertexIndex + 2].x) / 2, textInfo.characterInfo[i].baseLine);

                vertices[vertexIndex + 0] += -offsetToMidBaseline;
                vertices[vertexIndex + 1] += -offsetToMidBaseline;
                vertices[vertexIndex + 2] += -offsetToMidBaseline;
                vertices[vertexIndex + 3] += -offsetToMidBaseline;

                // Fraction of the way across the text bounds: with bounds from -5 to 5 and a
                // centre at 0 this is 0.5, where the default curve is 0.
                float relative = (offsetToMidBaseline.x - boundsMinX) / (boundsMaxX - boundsMinX);
                float relativePeek = relative + 0.0001f;

                float y1 = VertexCurve.Evaluate(relative) * CurveScale;
                // Sampling slightly ahead gives a short chord whose direction approximates the
                // curve's slope at this character.
                float y2 = VertexCurve.Evaluate(relativePeek) * CurveScale;

                Vector3 horizon = new Vector3(1, 0, 0);
                Vector3 newSlope = new Vector3(relativePeek * (boundsMaxX - boundsMinX) + boundsMinX, y2) - new Vector3(offsetToMidBaseline.x, y1);
                // Acos of the dot with the x axis gives the slope angle, converted from radians to
                // degrees; it only spans 0 to 180.
                var angle = Mathf.Acos(Vector3.Dot(horizon, newSlope.normalized)) * 57.29578f;
                var cross = Vector3.Cross(horizon, newSlope);
                // The sign of the cross product's z separates rising from falling slopes; a
                // falling slope becomes 360 minus the angle, a clockwise turn.
                var zAngle = cross.z > 0 ? angle : 360 - angle;

                // Rotates the character about its mid-baseline point, then lifts it by the curve
                // height.
                Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(0, y1, 0), Quaternion.Euler(0, 0, zAngle), Vector3.one);

                vertices[vertexIndex + 0] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 0]);
                vertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 1]);
                vertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 2]);
                vertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 3]);

                // Adding the same offset back restores the glyph's horizontal place, now raised
                // and tilted.
                vertices[vertexIndex + 0] += offsetToMidBaseline;
                vertices[vertexIndex + 1] += offsetToMidBaseline;
                vertices[vertexIndex + 2] += offsetToMidBaseline;
                vertices[vertexIndex + 3] += offsetToMidBaseline;
            }

            m_TextComponent.UpdateVertexData();

            // After each change, waits 0.025 seconds before checking again.
            yield return new WaitForSeconds(0.025f);
        }
    }

    public void ForceCurveTextUpdate()
    {
        VertexCurve.preWrapMode = WrapMode.Once;
        VertexCurve.postWrapMode = WrapMode.Once;

        m_TextComponent.havePropertiesChanged = true;
        m_TextComponent.renderMode = TextRenderFlags.DontRender; //displaying text is slow, so we just avoid it while we're animating anything
        // Same single pass as the coroutine body, run once for each call.
        m_TextComponent.ForceMeshUpdate();

        TMP_TextInfo textInfo = m_TextComponent.textInfo;
        int characterCount = textInfo.characterCount;

        if (characterCount == 0)
        {
            Debug.Log("Character count was 0");
            return;
        }

        // One vertex array, from the first character's material, is used for every character.
        int materialIndex = textInfo.characterInfo[0].materialReferenceIndex;
        Vector3[] vertices = textInfo.meshInfo[materialIndex].vertices;

        float boundsMinX = m_TextComponent.bounds.min.x;
        float boundsMaxX = m_TextComponent.bounds.max.x;

        // Each visible quad gets the same centring, lift, tilt and restore steps as in the
        // coroutine.
        for (int i = 0; i < characterCount; i++)
        {
            if (!textInfo.characterInfo[i].isVisible)
            {
                continue;
            }

            var vertexIndex = textInfo.characterInfo[i].vertexIndex;
            Vector3 offsetToMidBaseline = new Vector2((vertices[vertexIndex + 0].x + vertices[vertexIndex + 2].x) / 2, textInfo.characterInfo[i].baseLine);

            vertices[vertexIndex + 0] += -offsetToMidBaseline;
            vertices[vertexIndex + 1] += -offsetToMidBaseline;
            vertices[vertexIndex + 2] += -offsetToMidBaseline;
            vertices[vertexIndex + 3] += -offsetToMidBaseline;

            float relative = (offsetToMidBaseline.x - boundsMinX) / (boundsMaxX - boundsMinX);
            float relativePeek = relative + 0.0001f;

            float y1 = VertexCurve.Evaluate(relative) * CurveScale;
            float y2 = VertexCurve.Evaluate(relativePeek) * CurveScale;

            Vector3 horizon = new Vector3(1, 0, 0);
            Vector3 newSlope = new Vector3(relativePeek * (boundsMaxX - boundsMinX) + boundsMinX, y2) - new Vector3(offsetToMidBaseline.x, y1);
            var angle = Mathf.Acos(Vector3.Dot(horizon, newSlope.normalized)) * 57.29578f;
            var cross = Vector3.Cross(horizon, newSlope);
            var zAngle = cross.z > 0 ? angle : 360 - angle;

            Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(0, y1, 0), Quaternion.Euler(0, 0, zAngle), Vector3.one);

            vertices[vertexIndex + 0] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 0]);
            vertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 1]);
            vertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 2]);
            vertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 3]);

            vertices[vertexIndex + 0] += offsetToMidBaseline;
            vertices[vertexIndex + 1] += offsetToMidBaseline;
            vertices[vertexIndex + 2] += offsetToMidBaseline;
            vertices[vertexIndex + 3] += offsetToMidBaseline;
        }

        // Upload the mesh with the revised information
        m_TextComponent.UpdateVertexData();
    }
}
