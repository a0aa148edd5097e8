using UnityEngine;

public class Lock : MonoBehaviour
{
    GameManager.AttackType type;
    public Sprite[] typeSymbol;
    SpriteRenderer sr;
    // Start is called before the first frame update
    void Start()
    {
        sr = transform.GetChild(0).GetComponent<SpriteRenderer>();
        RandomType();
    }

    public void RandomType()
    {
        // The int overload excludes COUNT, so only the four real types are rolled. typeSymbol must
        // follow the enum order.
        int tmp = Random.Range(0, (int)(GameManager.AttackType.COUNT));
        type = (GameManager.AttackType)tmp;
        sr.sprite = typeSymbol[tmp];
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        //Check if sword has collided against the lock
        Weapon w = col.gameObject.GetComponent<Weapon>();
        // The gate opens only for a Weapon on layer 12 whose type matches this lock's current
        // type.
        if (w != null && col.gameObject.layer == 12)
        {
            if (w.type == type)
                gameObject.GetComponentInParent<Gate>().unlockGate();
        }
    }
}
