using UnityEngine;

/// <summary>
/// Walks a pet back and forth along the room floor, turning at each end and resting now and
/// then. The pet type comes from the room item's data.
/// </summary>
public class PetWalk : MonoBehaviour
{
	/// <summary>
	/// The names match the "petType" values of the pet rows' data.
	/// </summary>
	public enum PetType
	{
		Dog,
		Cat,
		Chinchilla,
		TRex,
		BlingBot,
		Android,
		Hedo,
		MiniTM,
	}

	public PetType petType;
	public float walkSpeed = 40f;
	public float walkRange = 150f;

	private UISprite _sprite;
	private float _homeX;
	private float _direction = 1f;
	private float _restUntil;

	public void Init()
	{
		_sprite = GetComponent<UISprite>();
		_homeX = transform.localPosition.x;

		// Cats and the robots move slower than the others.
		switch (petType)
		{
			case PetType.Cat:
			case PetType.BlingBot:
			case PetType.Android:
				walkSpeed = 25f;
				break;
		}
	}

	void Update()
	{
		if (Time.time < _restUntil) return;

		Vector3 pos = transform.localPosition;
		pos.x += _direction * walkSpeed * Time.deltaTime;

		if (Mathf.Abs(pos.x - _homeX) >= walkRange)
		{
			pos.x = _homeX + Mathf.Sign(pos.x - _homeX) * walkRange;
			_direction = -_direction;
			_restUntil = Time.time + Random.Range(1f, 4f);
			if (_sprite != null)
			{
				_sprite.flip = _direction < 0f ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
			}
		}
		transform.localPosition = pos;
	}
}
