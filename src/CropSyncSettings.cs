/*
 * Holds the convergence rate, draws it as a labelled slider bounded by 0.01 and 0.30, and saves it
 * under one key. Each redraw pushes the slider value into CropSyncMod's static field, so a change
 * applies on the next plant update.
 */
using UnityEngine;
using Verse;

namespace CropSync
{
    public class CropSyncSettings : ModSettings
    {
        // 参数范围常量
        public const float MinRate = 0.01f;
        public const float MaxRate = 0.3f;

        // 当前设置值
        public float ConvergenceRate = 0.05f;

        // === 设置窗口UI绘制方法 ===
        public void DoWindowContents(Rect inRect)
        {
            // 使用 RimWorld 原生的 Listing_Standard 布局，它会自动处理 UI 元素的垂直排列
            Listing_Standard listing = new Listing_Standard();

            // Begin 接收绘制区域起始点
            listing.Begin(inRect);

            // 绘制第一个参数：同步收敛速率
            listing.Label("同步收敛速率: " + ConvergenceRate.ToString("F2"));
            listing.Label("  - 数值越大，作物同步得越快");
            listing.Label("  - 0.01 = 非常缓慢，0.30 = 几乎瞬间同步");

            // 核心编辑控件：滑块
            ConvergenceRate = listing.Slider(ConvergenceRate, MinRate, MaxRate);
            // 同步滑块的值到模组主类的全局变量
            CropSyncMod.ConvergenceRate = ConvergenceRate;

            // End 结束绘制
            listing.End();
        }

        // === 设置存取方法 ===
        public override void ExposeData()
        {
            base.ExposeData(); // 必须调用父类方法处理通用数据序列化
            // Scribe_Values 是 RimWorld 的数据持久化工具
            // 参数：引用 / 键名 / 默认值
            Scribe_Values.Look(ref ConvergenceRate, "ConvergenceRate", 0.05f);
        }
    }
}
