/*
 * Walks a pooled client sprite along a list of waypoint transforms using linear DOTween moves,
 * facing the camera and flipping the sprite by direction of travel. Walking speed is doubled while
 * `NewClientsController.instance.lastTap` is less than 2 seconds old, and an in-progress leg is
 * restarted whenever that state changes. With `toTerminal` the client starts on the first
 * waypoint, walks 4 units past the last one on -z, then returns itself to the pool. Otherwise it
 * walks in from 4 units behind the first waypoint and finally parents itself to the last waypoint.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.idlecats
{
    public class DockClientView : MonoBehaviour
    {
        [SerializeField] SpriteRenderer sprite;
        [SerializeField] List<Sprite> sprites = new List<Sprite>();
        
        public void StartWalk(List<Transform> positions, bool toTerminal)
        {
            // Aligns the object with the camera's forward so the flat sprite faces the view.
            transform.forward = Camera.main.transform.forward;
            sprite.sprite = sprites[Random.Range(0, sprites.Count)];
            gameObject.SetActive(true);
            // Base speed falls between 3.0 and 4.5 units per second.
            float speed = 3.0f + Random.Range(0.0f, 1.5f);
            StartCoroutine(DoTravel(positions, speed, toTerminal));
        }

        private IEnumerator DoTravel(List<Transform> positions, float speed, bool toTerminal)
        {
            float currentSpeed = speed;
            if(Time.time < NewClientsController.instance.lastTap + 2.0f)
            {
                currentSpeed = speed * 2;
            }
            if (toTerminal)
            {
                transform.position = positions[0].position;
            }
            else
            {
                // Entry leg: for example, a 4-unit offset at speed 3 gives a move of about 1.33
                // seconds before the waypoint loop starts.
                transform.position = positions[0].position + new Vector3(0, 0,-4.0f);
                Vector3 firstPosition = positions[0].position;
                float distance = Vector3.Distance(transform.position, firstPosition);
                float time = distance / currentSpeed;
                transform.DOMove(firstPosition, time).SetEase(Ease.Linear);
                yield return new WaitForSeconds(time);
            }
            yield return new WaitForEndOfFrame();
            // Index 0 is skipped because the client is already on or has just reached the first
            // waypoint.
            for (int i = 1; i < positions.Count; i++)
            {
                transform.forward = Camera.main.transform.forward;
                Vector3 direction = transform.position - positions[i].position;
                // The sprite is flipped when the remaining offset is mostly along x rather than z.
                if(Mathf.Abs(direction.x) > Mathf.Abs(direction.z))
                {
                    sprite.flipX = true;
                }
                else
                {
                    sprite.flipX = false;
                }
                float distance = Vector3.Distance(transform.position, positions[i].position);
                float time = distance / currentSpeed;
                // Up to 0.4 units of random offset on x and z keeps clients from stacking, while
                // the duration comes from the unoffset point.
                Vector3 targetPosition = positions[i].position + new Vector3(Random.Range(-0.4f, 0.4f), 0, Random.Range(-0.4f, 0.4f));
                transform.DOMove(targetPosition, time).SetEase(Ease.Linear);
                float currentTime = 0.0f;
                // Each frame checks the tap state. When it no longer matches currentSpeed, i--
                // cancels the loop's i++, so the same leg restarts from the current position at
                // the new speed after the running tween is killed. For example, at base speed 3 a
                // tap mid-leg restarts the rest of the leg at 6.
                while (currentTime < time)
                {
                    yield return new WaitForEndOfFrame();
                    currentTime += Time.deltaTime;
                    if (Time.time < NewClientsController.instance.lastTap + 2.0f)
                    {
                        if (currentSpeed == speed)
                        {
                            i--;
                            currentSpeed = speed * 2;
                            transform.DOKill();
                            break;
                        }
                    }
                    else
                    {
                        if (currentSpeed != speed)
                        {
                            i--;
                            currentSpeed = speed;
                            transform.DOKill();
                            break;
                        }
                    }
                }
            }
            // Final leg runs 4 units toward -z from the last waypoint with the sprite unflipped,
            // then the object goes back to the pool.
            if (toTerminal)
            {
                Vector3 finalPosition = positions[positions.Count-1].position;
                Vector3 targetPosition = finalPosition + new Vector3(0, 0, -4.0f);
                float distance = Vector3.Distance(transform.position, targetPosition);
                float time = distance / currentSpeed;
                sprite.flipX = false;
                transform.DOMove(targetPosition, time).SetEase(Ease.Linear);
                yield return new WaitForSeconds(time);
                GameObjectPool.instance.unloadObject(gameObject);
            }
            else
            {
                // The client stays at the end of the route as a child of the last waypoint.
                transform.parent = positions[positions.Count - 1];
            }
            
        }
    }
}
