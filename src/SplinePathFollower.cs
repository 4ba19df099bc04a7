/*
 * Moves a CharacterController along a spline during fixed updates. SetSpeed turns a world speed
 * into a spline-parameter rate and must be called before any movement, since FixedUpdate does
 * nothing while speed is zero. Each step advances the parameter, moves to that spline point, takes
 * its orientation and applies any yaw correction read from the AnimalController.
 */
using UnityEngine;

public class SplinePathFollower : MonoBehaviour 
{
	public Spline m_splinePath = null;
	public Transform m_firstNode = null;
	
	private Transform m_transform = null;
	private CharacterController m_characterController = null;
	private AnimalController m_animalController = null;
	private float m_movementSpeed = 0;
	private float m_splineTPerSecond = 0;
	private float m_splineT = 0;
	private float m_rotationFixDegrees = 0;

	public virtual void Awake()
	{
		m_transform = transform;
		m_characterController = (CharacterController)GetComponent(typeof(CharacterController));
		m_animalController = (AnimalController)GetComponent(typeof(AnimalController));
		
		m_movementSpeed = 0;
		m_splineT = 0;
		m_splineTPerSecond = 0;
		
		m_rotationFixDegrees = m_animalController != null ? m_animalController.m_rotationFixDegrees : 0;
	}
	
	public virtual void FixedUpdate()
	{
		if(m_splineT >= 1 || m_movementSpeed == 0)
			return;
		
		MoveAlongSpline();
	}
	
	public virtual void SetSpeed(float speed)
	{
		m_movementSpeed = speed;
		// For example, speed 2 on a spline of length 10 gives 0.2 per second, so the path takes
		// five seconds.
		m_splineTPerSecond = m_movementSpeed / m_splinePath.Length;
	}
	
	public virtual void MoveAlongSpline()
	{
		m_splineT += m_splineTPerSecond * Time.fixedDeltaTime;
		
		// Overshoot is clamped to 1, so FixedUpdate's guard stops later steps.
		if(m_splineT > 1)
		{
			m_splineT = 1;
		
			if(m_animalController != null)
				m_animalController.OnSplinePathFinished();
		}
		
		// Move takes a delta, so the offset from the current position is passed.
		Vector3 translationDistance = m_splinePath.GetPositionOnSpline(m_splineT) - m_transform.position;
		m_characterController.Move(translationDistance);
		
		m_transform.rotation = m_splinePath.GetOrientationOnSpline(m_splineT);
		
		if(m_rotationFixDegrees != 0)
			m_transform.Rotate(0, m_rotationFixDegrees, 0);
	}
}
