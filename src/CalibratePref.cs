/*
 * Holds one non-negative calibration value, cached in memory and stored in PlayerPrefs; it loads
 * on first read and saves on every write.
 */
using UnityEngine;
 
 
 public static class CalibratePref
 {
     static string CalibrateKey = "Calibrate";
     
     /// <summary>
     /// NaN means the value hasn't been read yet, so the first get falls back to PlayerPrefs with a
     /// default of 0.1.
     /// </summary>
     static float _Calibrate=float.NaN;
     
     public static float Calibrate
     {
         get
         {
             if (float.IsNaN(_Calibrate))
             {
                 _Calibrate = PlayerPrefs.GetFloat(CalibrateKey, 0.1f);
             }
             
             return _Calibrate;
         }
         
         set
         {
             // Negatives clamp to 0 and values round to three decimals, so 0.12345 becomes 0.123.
             _Calibrate = Mathf.RoundToInt(Mathf.Max(value, 0f) * 1000f) / 1000f;
             PlayerPrefs.SetFloat(CalibrateKey, _Calibrate);
             PlayerPrefs.Save();
         }
     }
 }
