/*
 * Uses the same random countdown, light extra gravity and collision wobble as the other bubbles.
 * On popping it freezes the body and plays the blow effect. For blowtime seconds it gives every
 * overlapping rigidbody not tagged Player an impulse toward its centre, then destroys itself.
 * Touching an object that carries VortexScript ends both at once and leaves a deleteBubble clone
 * in their place.
 */
using UnityEngine;

public class PressuredExplosionScript : MonoBehaviour
{
    [SerializeField] private float vortexRadius;

    [SerializeField] private SphereCollider detectionCollider;
    [SerializeField] private SphereCollider originalCollider;

    [SerializeField] private int minSecondsToPop;
    [SerializeField] private int maxSecondsToPop;

    [SerializeField] private float timeToRestoreWobble;

    [SerializeField] private Transform deleteBubble;
    private Rigidbody rb;
    private MeshRenderer mr;

    private bool isRestoreCoroutineRunning;
    private Coroutine restoreCoroutine;

    public UnityEngine.VFX.VisualEffect blow;

    public float blowtime;


    void Start()
    {

        int numberOfSecondsToPop = Random.Range(minSecondsToPop, maxSecondsToPop);
        rb = GetComponent<Rigidbody>();
        mr = GetComponent<MeshRenderer>();
        StartCoroutine(DestroyCountdown(numberOfSecondsToPop));
        
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        if (rb == null) return;
        rb.AddForce(Physics.gravity * 0.01f, ForceMode.Acceleration);
    }

    private System.Collections.IEnumerator DestroyCountdown(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Pop();
        // FreezeAll locks position and rotation, so gravity and incoming hits no longer move the
        // bubble while the effect plays.
        rb.constraints = RigidbodyConstraints.FreezeAll;
        blow.Play();
        yield return new WaitForSeconds(blowtime);
        Debug.Log("Popped");
        Destroy(gameObject);
    }

    private System.Collections.IEnumerator RestoreWobbleScale(float wobbleScaleValue)
    {
        isRestoreCoroutineRunning = true;
        float elapsedTime = 0f;

        while (elapsedTime < timeToRestoreWobble)
        {
            elapsedTime += Time.deltaTime;
            float currentWobbleScale = Mathf.Lerp(wobbleScaleValue, 0.03f, elapsedTime / timeToRestoreWobble);

            mr.material.SetFloat("_WobbleScale", currentWobbleScale);

            yield return null;
        }

    }

    private void Pop()
    {
        originalCollider.enabled = false;
        gameObject.GetComponent<MeshRenderer>().enabled = false;

        detectionCollider.enabled = true;
        detectionCollider.radius = vortexRadius;
        
    }


    private void OnTriggerStay(Collider other)
    {
        if (other.attachedRigidbody && other.gameObject.tag != "Player")
        {
            // The vector points from the other body to this centre, and if both centres coincide
            // Normalize yields zero and no impulse is applied.
            Vector3 direction = Vector3.Normalize(transform.position - other.transform.position);
            // This runs every physics step while the body overlaps, so a body inside for 10 steps
            // receives 10 impulses of size 2.
            other.attachedRigidbody.AddForce(direction * 2, ForceMode.Impulse);
        }
        
    }


    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, vortexRadius);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<VortexScript>() != null)
        {
            // Instantiating a Transform clones its whole GameObject and places the clone at this
            // bubble's position.
            Instantiate( deleteBubble, transform.position, Quaternion.identity);
            Destroy(collision.gameObject);
            // Destroy takes effect after the current frame, so the wobble code below still runs
            // for this call.
            Destroy(gameObject);
        }

        mr.material.SetFloat("_WobbleScale", 0.2f);

        if (isRestoreCoroutineRunning && restoreCoroutine != null)
        {
            StopCoroutine(restoreCoroutine);
        }
        restoreCoroutine = StartCoroutine(RestoreWobbleScale(0.2f));
    }


}
