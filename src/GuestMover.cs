/*
 * Wanders a guest between random waypoints from the tables and keeps overlapping guests in depth
 * order. Movement loops forever: it starts MoveTo for each target and then waits on the isMoving
 * flag, which MoveTo sets and clears. Guest.ExitRoutine stops these coroutines and drives MoveTo
 * directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuestMover : MonoBehaviour
{
    public float speed = 0.1f;
    public float minStopRange = 0.1f;
    public bool isMoving = false;

    List<Transform> waypoints;
    Guest guest;

    void Start()
    {
        waypoints = GameObject.FindObjectOfType<GameTables>().waypoints;
        guest = GetComponent<Guest>();
        StartCoroutine("Movement");
    }

    public IEnumerator Movement()
    {
        while(true)
        {
            Vector3 target = waypoints[Random.Range(0, waypoints.Count)].position;
            StartCoroutine("MoveTo", target);

            // MoveTo sets isMoving before its first yield, so the flag is already true when this
            // check first runs.
            while(isMoving)
                yield return new WaitForSeconds(1);
        }
    }

    public IEnumerator MoveTo(Vector3 target)
    {
        isMoving = true;
        
        while (true)
        {
            // Each frame closes a Time.deltaTime * speed fraction of the remaining gap. The guest
            // therefore slows as it nears the target and stops once inside minStopRange.
            transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * speed);
            if (Vector3.Distance(transform.position, target) < minStopRange)
                break;

            yield return null;
        }

        // This pause of 1 to 4 seconds keeps isMoving true, which holds Movement back before it
        // picks the next waypoint.
        yield return new WaitForSeconds(Random.Range(1f, 4f));

        isMoving = false;
    }

    public void OnTriggerEnter(Collider other)
    {
        var collider = other.transform;

        // Вычисление будущей позиции, при условии, что оба объекта не остановятся
        float zHigher = Mathf.Max(transform.position.z, collider.position.z);
        float zLower = Mathf.Min(transform.position.z, collider.position.z);

        // Перемещаемся влево-вправо, в зависимости от позиции оппонента
        if(transform.position.y > collider.position.y)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, zLower);
            collider.position = new Vector3(collider.position.x, collider.position.y, zHigher + 0.1f);
        }
        else
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, zHigher + 0.1f);
            collider.position = new Vector3(collider.position.x, collider.position.y, zLower);
        }
    }
}
