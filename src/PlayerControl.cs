/*
 * Lets the player drag items with the mouse. A click grabs an item, or spawns one from a spawn
 * point, and attaches it by spring joint to a hidden kinematic anchor. Each frame the anchor
 * follows the cursor above the table plane. The drag ends on the next click, on too fast or too
 * deep a move, or when a combine is made. Events go out via SendMessage to components on this
 * GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerControl : MonoBehaviour {
    public Collider table;
    public float elevation;
    public float tableHeight;
    public float depthLimit;
    //For attaching spring
    public float force = 600f;
    public float maxVelocity = 500;
    public float damping = 6f;
    Transform jointTrans;
    Item target;
    List<Item> combineList;

    void Awake() {
        combineList = new List<Item>(2);
        StartCoroutine(MainCoroutine());
    }
    IEnumerator MainCoroutine() {
        while (true) {
            while (!Input.GetMouseButtonDown(0)) {
                yield return null;
            }
            if (HandleInputBegin(Input.mousePosition)) {
                // Skips a frame so the click that began the drag is not read as the click that
                // ends it.
                yield return null;
                while (!Input.GetMouseButtonDown(0)) {
                    bool didCombine;
                    bool consideredCombine;
                    TryCombine(out didCombine, out consideredCombine);
                    if (didCombine) {
                        break;
                    }
                    // ItemMoved is not sent while the cursor is over a valid combine partner.
                    if (!TryHandleInput(Input.mousePosition, !consideredCombine)) {
                        break;
                    }
                    yield return null;
                }
                HandleInputEnd(Input.mousePosition);
                yield return null;
            }
            yield return null;
        }
    }

    //Input Management
    public bool HandleInputBegin(Vector3 screenPosition) {
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        RaycastHit hit;
        // Items take priority; only when no item is hit within 100 units is the Spawn layer tried.
        if (Physics.Raycast(ray, out hit, 100, LayerMask.GetMask("Item"))) {
            target = hit.collider.GetComponent<Item>();
            jointTrans = AttachJoint(hit.rigidbody, target.AttachmentPoint);
            jointTrans.position = GetTargetPosition(jointTrans.position);
            SendMessage("ItemPickedUp", target);
            return true;
        } else if (Physics.Raycast(ray, out hit, 100, LayerMask.GetMask("Spawn"))) {
            Spawn spawn = hit.collider.GetComponent<Spawn>();
            target = spawn.SpawnItem(hit.point);
            jointTrans = AttachJoint(target.GetComponent<Rigidbody>(), target.AttachmentPoint);
            jointTrans.position = GetTargetPosition(jointTrans.position);
            SendMessage("ItemSpawned", target);
            return true;
        }
        return false;
    }
    public bool TryHandleInput(Vector3 screenPosition, bool sendMessage) {
        if (jointTrans == null) {
            return false;
        }
        Vector3 newTargetPosition = GetTargetPosition(jointTrans.position);
        Vector3 movement = newTargetPosition - jointTrans.position;
        jointTrans.position = newTargetPosition;
        // The anchor has already moved even when this returns false. For example, 0.2 units in
        // 0.016 s is 12.5 units per second, which is compared against maxVelocity.
        if(jointTrans.position.z < depthLimit && (movement.magnitude / Time.deltaTime) < maxVelocity) {
            if(sendMessage) {
                SendMessage("ItemMoved", target);
            }
            return true;
        }
        return false;
    }
    public void HandleInputEnd(Vector3 screenPosition) {
        if (target != null) {
            Ray ray = new Ray(target.AttachmentPoint, Vector3.down);
            RaycastHit hit;
            // The drop is reported only if the table lies within 100 units straight below the
            // attachment point.
            if (table.Raycast(ray, out hit, 100)) {
                SendMessage("ItemDropped", target);
            }
        }
        // Destroying the anchor removes the joint and releases the item.
        Destroy(jointTrans.gameObject);
    }

    Transform AttachJoint(Rigidbody rb, Vector3 attachmentPosition) {
        GameObject go = new GameObject("Attachment Point");
        go.hideFlags = HideFlags.HideInHierarchy;
        go.transform.position = attachmentPosition;

        var newRb = go.AddComponent<Rigidbody>();
        // Kinematic, so only this code moves the anchor; physics never pushes it.
        newRb.isKinematic = true;

        var joint = go.AddComponent<ConfigurableJoint>();
        joint.connectedBody = rb;
        joint.configuredInWorldSpace = true;
        joint.xDrive = NewJointDrive(force, damping);
        joint.yDrive = NewJointDrive(force, damping);
        joint.zDrive = NewJointDrive(force, damping);
        // The same spring and damper drive position on all three axes and rotation, pulling the
        // item toward the anchor.
        joint.slerpDrive = NewJointDrive(force, damping);
        joint.rotationDriveMode = RotationDriveMode.Slerp;

        return go.transform;
    }
    JointDrive NewJointDrive(float force, float damping) {
        JointDrive drive = new JointDrive();
        drive.positionSpring = force;
        drive.positionDamper = damping;
        // No force cap, so the spring is never clipped.
        drive.maximumForce = Mathf.Infinity;
        return drive;
    }

    bool MouseOverTable() {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        return table.Raycast(ray, out hit, float.MaxValue);
    }
    Vector3 GetTargetPosition(Vector3 currentPosition) {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Plane plane = new Plane(Vector3.up, new Vector3(0, tableHeight, 0));
        //We now need to see where along our ray we hit the plane
        float distanceAlongRay;
        if (plane.Raycast(ray, out distanceAlongRay)) {
            //Now we can obtain our global point, but adjust it to the elevation.
            Vector3 point = ray.GetPoint(distanceAlongRay - elevation);
            return point;
        }
        return currentPosition;
    }

    void TryCombine(out bool didCombine, out bool consideredCombine) {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        
        didCombine = false;
        consideredCombine = false;
        // Hides the held item from the ray so it finds the item beneath it; the layer is restored
        // right after.
        target.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100, LayerMask.GetMask("Item"))) {
            Item item1 = target;
            Item item2 = hit.collider.gameObject.GetComponent<Item>();
            if (State.ValidCombine(item1.Code, item2.Code)) {
                // The list is reused each call, so receivers get the same instance with fresh
                // contents.
                combineList.Clear();
                combineList.Add(item1);
                combineList.Add(item2);
                // Holding the right button commits the combine; otherwise it is only reported as
                // considered.
                if(Input.GetMouseButton(1)) {
                    SendMessage("CombineAttempted", combineList);
                    didCombine = true;
                } else {
                    SendMessage("CombineConsidered", combineList);
                    consideredCombine = true;
                }
            }
        }
        target.gameObject.layer = LayerMask.NameToLayer("Item");

        if(didCombine) {
            // Clearing the target makes HandleInputEnd skip the drop check and just destroy the
            // anchor.
            target = null;
        }
    }
}
