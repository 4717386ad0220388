/*
 * Plays one AnimationClip at a time on this object's Animator through a PlayableGraph that is
 * built once in OnEnable and destroyed in OnDestroy. PlayAction makes the given clip the graph's
 * source and starts a countdown of the clip length. FixedUpdate counts that down and calls
 * StopAction at zero, which stops the graph and resets the index and remaining time.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

[RequireComponent(typeof(Animator))]
public class SingleAnimationWorker : MonoBehaviour
{
    public AnimationClip Clip
    {
        get
        {
            // Null before the first PlayAction; after StopAction the last clip is still returned,
            // because m_playable is kept.
            if (m_playable.IsValid())
            {
                return m_playable.GetAnimationClip();
            }
            return null;
        }
    }

    public int ClipIndex
    {
        get { return m_clipIndex; }
    }

    public bool IsPlaying
    {
        get { return m_is_playing; }
    }

    public float LeftTime
    {
        get { return m_left_time; }
    }

    public float TotalTime
    {
        get
        {
            if (Clip == null)
            {
                return 0;
            }
            return Clip.length;
        }
    }

    private bool m_inited = false;

    private Animator m_animator;

    private PlayableGraph m_graph;

    private AnimationPlayableOutput m_output;

    private AnimationClipPlayable m_playable;

    private float m_left_time = 0f;

    private bool m_is_playing = false;

    private int m_clipIndex;

    private void OnEnable()
    {
        if (!m_inited)
        {
            Init();
            m_inited = true;
        }
    }

    private void OnDestroy()
    {
        if (m_graph.IsValid())
        {
            m_graph.Destroy();
        }
    }

    private void Update()
    {

    }

    private void FixedUpdate()
    {
        if (m_is_playing)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so a 1 s clip with 0.02 s
            // steps stops after about 50 calls.
            m_left_time -= Time.deltaTime;
            if (m_left_time <= 0f)
            {
                StopAction();
            }
        }
    }

    /// 初始化
    private void Init()
    {
        m_graph = PlayableGraph.Create();

        m_animator = GetComponent<Animator>();
        m_output = AnimationPlayableOutput.Create(m_graph, "AnimationOutput", m_animator);
    }

    /// 播放动作
    public void PlayAction(AnimationClip clip, int index)
    {
        // Does nothing before Init has run in the first OnEnable.
        if (m_graph.IsValid() && m_animator != null)
        {
            m_animator.enabled = true;
            m_playable = AnimationClipPlayable.Create(m_graph, clip);
            m_output.SetSourcePlayable(m_playable);
            m_graph.Play();

            m_left_time = clip.length;
            m_is_playing = true;
            m_clipIndex = index;
        }
    }

    /// 停止动作
    public void StopAction()
    {
        if (m_graph.IsValid() && m_animator != null)
        {
            m_graph.Stop();
            m_is_playing = false;
            m_left_time = 0;
            // Resetting to 0 means ClipIndex alone cannot tell a stopped worker from clip 0;
            // IsPlaying tells them apart.
            m_clipIndex = 0;
        }
    }
}
