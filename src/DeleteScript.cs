/*
 * Gives a bubble a random lifetime, a light extra downward pull and a wobble shader value that
 * jumps on each collision and eases back. When the countdown ends, the mesh and its own collider
 * switch off, a detection sphere grows to vortexRadius and the explosion plays. For the next five
 * seconds every overlapping object tagged Object is destroyed, and then the bubble removes itself.
 */
using UnityEngine;

public class DeleteScript : MonoBehaviour
{
    [SerializeField] private float vortexRadius;

    [SerializeField] private SphereCollider detectionCollider;
    [SerializeField] private SphereCollider originalCollider;

    [SerializeField] private int minSecondsToPop;
    [SerializeField] private int maxSecondsToPop;

    [SerializeField] private float timeToRestoreWobble;
    
    public UnityEngine.VFX.VisualEffect explosion;
    
    private Rigidbody rb;
    private MeshRenderer mr;

    private bool isRestoreCoroutineRunning;
    private Coroutine restoreCoroutine;


    void Start()
    {

        // The int overload excludes the maximum, so min 2 and max 5 gives 2, 3 or 4 seconds, and
        // equal bounds give exactly that value.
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
        // Adds one hundredth of Physics.gravity as acceleration each physics step, which is about
        // 0.098 downward with the default gravity.
        rb.AddForce(Physics.gravity * 0.01f, ForceMode.Acceleration);
    }

    private System.Collections.IEnumerator DestroyCountdown(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Pop();
        explosion.Play();
        // A kinematic body is no longer moved by forces or collisions, so the bubble stays put
        // while the effect plays.
        rb.isKinematic = true;
        // The object stays alive for 5 seconds so the explosion effect can finish before Destroy
        // removes it; meanwhile the trigger that Pop enlarged destroys objects through OnTriggerStay.
        yield return new WaitForSeconds(5);
        if (detectionCollider)
        {
            detectionCollider.enabled = false;
        }
        if (originalCollider)
        {
            originalCollider.enabled = false;
        }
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
            // Lerp clamps its fraction, so the value slides from the start value to 0.03. With
            // timeToRestoreWobble 0.5, it is 0.115 after 0.25 s, and the frame that passes 0.5
            // sets exactly 0.03.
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
        if (other.gameObject.tag == "Object")
        {
            Destroy(other.gameObject);
        }
        
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, vortexRadius);
    }

    private void OnCollisionEnter(Collision collision)
    {
        mr.material.SetFloat("_WobbleScale", 0.2f);

        if (isRestoreCoroutineRunning && restoreCoroutine != null)
        {
            StopCoroutine(restoreCoroutine);
        }
        restoreCoroutine = StartCoroutine(RestoreWobbleScale(0.2f));
    }

}
