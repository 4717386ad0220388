using UnityEngine;
using HS;

public class App : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// 启动入口
    /// </summary>
    public static void Launcher()
    {
        // Static entry point; all startup work goes through MyFacade.GetInstance().
        MyFacade.GetInstance().Launch();
    }
}
