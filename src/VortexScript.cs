/*
 * Pops after a random countdown: it hides its mesh and collider, freezes in place and opens a pull
 * sphere of vortexRadius that draws nearby rigidbodies toward its centre for sukkingtime seconds.
 * The sukk effect is sized and timed from the same values, and it stops spawning before the end so
 * existing particles can fade. Collisions briefly raise the wobble shader value.
 * PressuredExplosionScript destroys an object carrying this component on contact.
 */
using UnityEngine;

public class VortexScript : MonoBehaviour
{
    [SerializeField] private float vortexRadius;

    [SerializeField] private SphereCollider detectionCollider;
    [SerializeField] private SphereCollider originalCollider;

    [SerializeField] private int minSecondsToPop;
    /// <summary>
    /// Total seconds from popping to Destroy, split 65 to 35 in DestroyCountdown.
    /// </summary>
    public float sukkingtime;
    [SerializeField] private int maxSecondsToPop;

    [SerializeField] private float timeToRestoreWobble;
    
    private Rigidbody rb;
    private MeshRenderer mr;

    private bool isRestoreCoroutineRunning;
    private Coroutine restoreCoroutine;

    public UnityEngine.VFX.VisualEffect sukk;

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
        rb.constraints = RigidbodyConstraints.FreezeAll;
        // Passes the pull radius and the total duration to the effect before it starts.
        sukk.SetFloat("BubbleSize", vortexRadius);
        sukk.SetFloat("lastduratio", sukkingtime);
        sukk.Play();
        // With sukkingtime 4, spawning stops after 2.6 s and the object is destroyed 1.4 s later,
        // 4 s after popping, and the pull sphere stays active the whole time.
        yield return new WaitForSeconds(sukkingtime*0.65f);
        sukk.SetInt("SpawnRate", 0);
        yield return new WaitForSeconds(sukkingtime*0.35f);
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

    private void OnCollisionEnter(Collision collision)
    {
        mr.material.SetFloat("_WobbleScale", 0.2f);

        // A new collision restarts the ease from 0.2, so two coroutines never write the shader
        // value at the same time.
        if (isRestoreCoroutineRunning && restoreCoroutine != null)
        {
            StopCoroutine(restoreCoroutine);
        }
        restoreCoroutine = StartCoroutine(RestoreWobbleScale(0.2f));
    }


    private void OnTriggerStay(Collider other)
    {
        if (other.attachedRigidbody && other.gameObject.tag != "Player")
        {
            // Bodies inside, except Player-tagged ones, get an impulse of 2 toward the centre each
            // physics step.
            Vector3 direction = Vector3.Normalize(transform.position - other.transform.position);
            other.attachedRigidbody.AddForce(direction * 2, ForceMode.Impulse);
        }
        
    }
    

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, vortexRadius);
    }

}
