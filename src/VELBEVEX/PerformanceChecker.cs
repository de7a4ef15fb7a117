/*
 * Rates the graphics hardware by matching SystemInfo.graphicsDeviceName against the GpuData list
 * in BasicConfig. The result is the spec with the highest enum value among entries whose name
 * matches the start of the device name and whose model number is at most the first digit run in
 * that name.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace VELBEVEX
{
    public class PerformanceChecker
	{
		public static Spec GetSpec()
		{
			Spec spec = Spec.Medium;

            //端末判定
            spec = CheckGpu(SystemInfo.graphicsDeviceName, BasicConfig.Instance != null ? BasicConfig.Instance.AndroidGpuList : null);

			return spec;
		}

		static Spec CheckGpu(string deviceName, GpuData[] gpuList)
		{
            Spec spec = Spec.Low;

			if(BasicConfig.Instance != null){
			    foreach(GpuData gpudata in gpuList){
                    //Gpuを正規表現で照会する
			        string gpuPattarn = string.Format("^{0}",gpudata.gpuName);
			        bool isMatch = Regex.IsMatch( deviceName, gpuPattarn );
    
			        if(isMatch){
                        //数値以外も含まれている可能性がある為、数値情報のみ抽出する
                        MatchCollection matches = Regex.Matches(deviceName, "[0-9]+");
                        if(0 < matches.Count){
    				        int gpuNum = 0;
    				        if(int.TryParse(matches[0].ToString(), out gpuNum)){//半角にしか対応してない為、全角は弾きたい
                                //一致する場合はスペック判定
    				            if(gpudata.modelNumber <= gpuNum && spec.GetHashCode() < gpudata.spec.GetHashCode()){
                                    spec = gpudata.spec;//数字が全く同じならよしとした
    					        }
    				        }else{
    					        return Spec.Low;//全文字が型によってパースされなかった場合は 全角の可能性ありとしてLow端末とした
    				        }
                        }else{
                            // A prefix match with no digits in the name ends the search at once
                            // with Low, discarding any spec already chosen.
                            return Spec.Low;
                        }
                    }
                }
			}

			return spec;
		}
	}

    [System.Serializable()]
    public struct GpuData
    {
        public Spec spec;
        public string gpuName;
        public int modelNumber;

        public GpuData(Spec spec, string gpuName, int modelNumber)
        {
            this.spec = spec;
            this.gpuName = gpuName;
            this.modelNumber = modelNumber;
        }

    }
}
