/*
 * Turns the local player's body toward the mouse, or toward the movement-key direction when the
 * mouse is still, and keeps the name tag and health bar above the player on screen. Rotation runs
 * only for the owning local player; UpdateUI runs on every instance.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using Mirror;

public class PlayerMovement : NetworkBehaviour
{
    private Rigidbody2D rig;
    private PlayerData data;

    public float movementSpeed = 40f;
    public float distanceFromMouse = 8f;
    public float roationSpeed = 3f;
    private void Start()
    {
        rig = GetComponent<Rigidbody2D>();
        data = GetComponent<PlayerData>();
    }
    private void FixedUpdate()
    {
        if (isLocalPlayer == true && hasAuthority) {
            if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            {
                Vector3 HeadPos = Input.mousePosition;
                HeadPos.z = 5.23f; //The distance between the camera and object
                Vector3 objectPos = Camera.main.WorldToScreenPoint(transform.position);
                HeadPos.x = HeadPos.x - objectPos.x;
                HeadPos.y = HeadPos.y - objectPos.y;
                float angle = Mathf.Atan2(HeadPos.y, HeadPos.x) * Mathf.Rad2Deg;
                // Atan2 measures from the +x axis while the sprite faces +y, hence the 90-degree
                // offset: a cursor straight above gives 90 and a rotation of 0.
                rig.rotation = angle - 90;
            }
            else if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
            {
                Debug.Log("Horizontal:" + Input.GetAxis("Horizontal") + "           Vertical:" + Input.GetAxis("Vertical"));
                // Only right held gives atan2(0, 1) = 0 and so a rotation of -90.
                float angle = Mathf.Atan2(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal")) * Mathf.Rad2Deg;
                rig.rotation = angle - 90;
            }
        }
        UpdateUI();
    }

    public void UpdateUI() {
        data.nameTagText.transform.position = Camera.main.WorldToScreenPoint(transform.position+new Vector3(0,data.nameTagOffset));
        data.healthBarTransform.position = Camera.main.WorldToScreenPoint(transform.position+new Vector3(0,data.healthBarOffset));
    }
}
