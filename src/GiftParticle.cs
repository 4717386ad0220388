/*
 * A gift sprite that goes through timed phases: it starts collidable, later its collider is
 * switched off, and after a further delay it destroys itself. Init creates a ParticleState,
 * subscribes OnStateChanged to its transitions and claims a sorting order, so Update does nothing
 * until Init runs. OnDestroy hands the sorting order back and raises OnObjDestroy. The first fast
 * hit from an object carrying RoleCollider spawns an effect through VFXHelper, whose static
 * counter limits how many effects are counted at once.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class GiftParticle : MonoBehaviour
{
    private ParticleState m_state;
    public GameObject m_vfx_prefab;
    public SpriteRenderer m_spriteRenderer;


    private class ParticleSortingOrder
    {
        /// <summary>
        /// Shared by every particle: entry i is true while sorting order i is held by a live
        /// particle.
        /// </summary>
        private static bool[] s_used = new bool[10000];
        public static int GetSortingOrder()
        {
            // Returns the lowest free index, so with 0 and 1 taken it returns 2. If every slot is
            // taken it returns 0 without marking anything.
            for (int i = 0; i < s_used.Length; ++i)
            {
                if (!s_used[i])
                {
                    s_used[i] = true;
                    return i;
                }
            }
            return 0;
        }

        public static void PutBackSortingOrder(int order)
        {
            s_used[order] = false;
        }
    }

    private class ParticleState
    {
        public enum State
        {
            has_collide,
            no_collide,
            destory
        }

        //进入不可碰撞状态事件标记
        private float m_enter_no_collide_state_time = 5.0f;
        //进入销毁事件标记
        private float m_enter_destory_state_time = 6.0f;

        public UnityAction<State> m_state_action;

        /// <summary>
        /// Defaults to has_collide, the first enum value, so a fresh state begins collidable.
        /// </summary>
        private State m_state;
        private float m_timer;

        public State GetState()
        {
            return m_state;
        }

        public void Init(float go_down_time, float destroy_time)
        {
            m_enter_no_collide_state_time = go_down_time;
            m_enter_destory_state_time = destroy_time;
            m_timer = 0;
        }



        public void Update()
        {
            if (m_state == State.has_collide)
            {
                // With Init(5, 6) the collider turns off just after 5 seconds, and because the
                // timer resets, destruction comes about 6 seconds after that, roughly 11 in all.
                m_timer += Time.deltaTime;
                if (m_timer > m_enter_no_collide_state_time)
                {
                    m_state = State.no_collide;
                    m_timer = 0;
                    // A handler must be attached before this is reached, since invoking a null
                    // delegate throws.
                    m_state_action.Invoke(m_state);
                }
                return;
            }

            if (m_state == State.no_collide)
            {
                m_timer += Time.deltaTime;
                if (m_timer > m_enter_destory_state_time)
                {
                    m_state = State.destory;
                    m_state_action.Invoke(m_state);
                }
                return;
            }

        }
    }

    [Serializable]
    public class VFXHelper
    {
        private static int s_vfx_max_num = 10;
        private static int s_vfx_cur_num = 0;
        private static GameObject s_container = null;


        public static void AddVFX(Vector3 position, GameObject vfx_prefab)
        {
            // Requests beyond the limit of 10 counted effects are dropped. The first accepted call
            // creates the single "VFX" parent object.
            if (vfx_prefab != null && s_vfx_cur_num < s_vfx_max_num)
            {
                s_vfx_cur_num++;
                if (s_container == null)
                {
                    s_container = new GameObject("VFX");
                }
                GameObject.Instantiate(vfx_prefab, position, Quaternion.identity, s_container.transform);
            }
        }

        public static void RemoveVFXCnt()
        {

            // The clamp at zero stops extra calls from driving the count negative, which would let
            // more than 10 effects through.
            s_vfx_cur_num--;
            if (s_vfx_cur_num < 0)
            {
                s_vfx_cur_num = 0;
            }
        }
    }

    public void Init(float no_collide_time, float destroy_time)
    {
        m_state = new ParticleState();
        m_state.Init(no_collide_time, destroy_time);
        //更改图层
        ParticleState particleState = m_state;
        particleState.m_state_action += OnStateChanged;


        // OnDestroy releases whatever value is here, so it has to come from GetSortingOrder.
        m_spriteRenderer.sortingOrder = ParticleSortingOrder.GetSortingOrder();

    }

    void OnStateChanged(ParticleState.State state)
    {
        if (state == ParticleState.State.no_collide)
        {
            gameObject.GetComponent<Collider2D>().enabled = false;
        }
        if (state == ParticleState.State.destory)
        {
            Destroy(gameObject);
        }
    }

    public System.Action OnObjDestroy = null;
    void OnDestroy()
    {
        ParticleSortingOrder.PutBackSortingOrder(m_spriteRenderer.sortingOrder);
        if (OnObjDestroy != null)
        {
            OnObjDestroy.Invoke();
        }
    }

    void Update()
    {
        if (m_state != null)
        {
            m_state.Update();
        }
    }

    private bool m_hasCollidered = false;
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.GetComponent<RoleCollider>() != null)
        {
            // The flag limits each particle to one effect, spawned only on a hit whose relative
            // speed is over 1.
            if (collision.relativeVelocity.magnitude > 1.0f && !m_hasCollidered)
            {
                m_hasCollidered = true;
                VFXHelper.AddVFX(transform.position, m_vfx_prefab);
            }
        }
    }

}
