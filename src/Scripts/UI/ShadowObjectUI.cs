/*
 * Draws a shadow copy of the moving object's UI image that drifts away beneath it, and sizes its
 * particles by the object's weight. OnEnable copies the sprite, size and scale from
 * uiMovableTransf and resets the offset and speed, so MoveObjectsUI assigns speed right after
 * enabling it. On each GameMaster Resume tick while the movable UI is active, the shadow matches
 * its scale and rotation and sits at its position plus a downward offset that grows toward
 * moveDown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShadowObjectUI : MonoBehaviour {
    public Vector2 offsetMove;

    Image uiMovableIMG, uiShadowIMG;

    public Transform uiMovableTransf;
    public float speed;
    GameObject objClicked;
    List<ParticleSystem> particles = new List<ParticleSystem>();
    Vector2 moveDownOffset;
    /// <summary>
    /// How far the shadow drifts below the UI: 16 for Peso1, 12 for Peso2 and 8 for Peso3.
    /// </summary>
    float moveDown;
    public Vector2 offset = new Vector2(-3f, -3f);
    private void OnEnable() {
        transform.localPosition = uiMovableTransf.localPosition;
        uiShadowIMG = GetComponent<Image>();
        uiMovableIMG = uiMovableTransf.GetComponent<Image>();

        uiShadowIMG.sprite = uiMovableIMG.sprite;
        transform.localScale = uiMovableTransf.localScale;
        offsetMove = Vector2.zero;

        uiShadowIMG.GetComponent<RectTransform>().sizeDelta = uiMovableTransf.GetComponent<RectTransform>().sizeDelta;
        speed = 0;
        moveDownOffset = Vector2.zero;

        objClicked = uiMovableIMG.GetComponent<MoveObjectsUI>().clickedGO;
        // Child particle systems are gathered only the first time, and at least one is required
        // because particles[0] is used.
        if (particles.Count <= 0) {
            foreach (Transform item in transform) {
                if (item.GetComponent<ParticleSystem>()) {
                    particles.Add(item.GetComponent<ParticleSystem>());
                }
            }
        }
        var particleMain = particles[0].main;
        switch (objClicked.GetComponent<ChaveClass>().pesoObject) {
            case InfosItem.Peso.Peso1:
            moveDown = 16;
            particleMain.startSize = 0.65f;
            break;
            case InfosItem.Peso.Peso2:
            moveDown = 12;
            particleMain.startSize = 0.85f;
            break;
            case InfosItem.Peso.Peso3:
            moveDown = 8;
            particleMain.startSize = 1f;
            break;
        }

    }
    void Start() {
        GameMaster.Instance.Resume += Resume;
    }
    void Resume() {
        if (uiMovableTransf.gameObject.activeSelf) {
            transform.localScale = uiMovableIMG.transform.localScale;
            // Moves the offset toward (0, -moveDown) at speed*20 units per second. For example,
            // speed 3 gives 60 units per second, so a Peso1 gap of 16 is reached in about 0.27 s.
            moveDownOffset = Vector2.MoveTowards(moveDownOffset, Vector2.down * moveDown, Time.deltaTime * speed * 20f);
            transform.localPosition = TargetPos();
            transform.eulerAngles = uiMovableIMG.transform.eulerAngles;
        }

    }

    public Vector2 TargetPos() {
        return (Vector2)uiMovableIMG.transform.localPosition + moveDownOffset;
    }
}
