/*
 * Loads the saved settings, copies the rate into a static field that the growth patch reads, and
 * applies every Harmony patch in the assembly. The options window draws through the settings
 * object.
 */
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;

namespace CropSync
{
    [StaticConstructorOnStartup]
    public class CropSyncMod : Mod
    {
        // 静态引用，方便全局访问当前设置
        public static CropSyncSettings Settings;

        public CropSyncMod(ModContentPack content) : base(content)
        {
            // Verse.Mod 基类提供了 GetSettings() 方法，它会自动调用 Settings 类的 ExposeData()
            Settings = GetSettings<CropSyncSettings>();
            // Seeds the static rate from the loaded value, so patches see the saved setting rather
            // than the 0.05 initializer.
            ConvergenceRate = Settings.ConvergenceRate;

            var harmony = new Harmony("YourName.CropSync");
            harmony.PatchAll();
            Log.Message("[CropSync] 模组已加载！作物同步成熟系统已激活。");
        }

        // 这是 Mod 类的虚方法，当玩家在主菜单打开模组选项时会被调用
        public override void DoSettingsWindowContents(Rect inRect)
        {
            base.DoSettingsWindowContents(inRect);
            // 调用设置实例的绘制方法
            Settings.DoWindowContents(inRect);
        }

        // 返回的字符串会显示在模组设置窗口的名字上
        public override string SettingsCategory()
        {
            return "CropSync";
        }

        // 静态字段，用于全局快速访问
        public static float ConvergenceRate = 0.05f; // 默认收敛速率
    }
}
