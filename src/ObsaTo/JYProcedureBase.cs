/*
 * Base for the startup procedures. Each capability flag defaults to false and each re-enter hook
 * throws NotSupportedException, so a subclass gains a capability only by overriding the member.
 */
using System;
using JYCommon;

namespace ObsaTo
{
    /// <summary>
    /// 游戏入口流程基类。
    /// </summary>
    public abstract class JYProcedureBase : ProcedureBase
    {
        /// <summary>
        /// 是否能够使用热更新资源。
        /// </summary>
        public virtual bool CanUseUpdateableResources
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 是否能够使用UI功能。
        /// </summary>
        public virtual bool CanUseUI
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 回到登录场景。
        /// </summary>
        public virtual void OnReenterLoginScene()
        {
            // The message carries the runtime type's full name, so the exception shows which
            // concrete procedure has no override.
            throw new NotSupportedException(Utils.Text.Format("You cannot call OnReenterLoginScene in '{0}'.", GetType().FullName));
        }

        /// <summary>
        /// 回到登录界面。
        /// </summary>
        public virtual void OnReenterLoginUI()
        {
            throw new NotSupportedException(Utils.Text.Format("You cannot call OnReenterLoginUI in '{0}'.", GetType().FullName));
        }
    }
}
