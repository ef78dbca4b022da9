using UnityEngine;

/// <summary>
/// Использование Time.timeScale наипротив меняет время обсчёта физики в движке.
/// TimeScale после своего вызова корректирует Time.fixedDeltaTime, тем самым делая непосредственное
/// управление глобальной скоростью движка в таймскейле.
/// </summary>
public class TimeScaling {

	/// <summary>
	/// Below zero means the unscaled physics step has not been captured yet.
	/// </summary>
	private static float BaseFixedTimeStep = -1;
	
	/// <summary>
	/// Устанавливает глобальный timeScale движка и корректирует Time.fixedDeltaTime
	/// </summary>
	public static void TimeScale(float scale) {
		if (BaseFixedTimeStep < 0) {
			BaseFixedTimeStep = Time.fixedDeltaTime;
		}
			Time.timeScale = scale;
		// Base 0.02 at scale 0.5 gives 0.01, so physics keeps the same steps per real second.
		Time.fixedDeltaTime = BaseFixedTimeStep * Time.timeScale;
	}
}
