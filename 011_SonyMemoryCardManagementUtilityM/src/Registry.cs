/*
 * Defines the MSZ settings path under the local-machine XML settings root and the boolean
 * PerformanceDebugMode key that gates timing logs.
 */
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.MSZ.ReliabilityMode
{
  class Registry
  {
    // レジストリのトップディレクトリ
    private static SettingPath MSZRoot = SettingManager.XMLFileLocalMachineRootPath
      .SubPath("MSZ");

    // パフォーマンスデバック確認モード
    public static SettingKey<bool> PerformanceDebugMode = 
      MSZRoot.SubKey<bool>("PerformanceDebugMode");
  }
}
