/*
 * Serial-side enums and the mode interface that LoadMapper translates into the in-memory model
 * types.
 */
namespace Calvitro.Gamma.SerializationData
{
	interface ISerialMeasurementMode
	{
		string Name { get; }
	}
	/// <summary>
	/// LoadMapper maps these enums member by member, not by number, so the explicit values here
	/// need not match those of the in-memory enums.
	/// </summary>
	enum SerialDTFWindowingModes
	{
		Rectangular = 0,
		NominalSideLobe = 1,
		LowSideLobe = 2,
		MinimumSideLobe = 3,
		None = 4,
	}
	enum SerialMeasurementModes
	{
		RL_Frequency = 0,
		SWR_Frequency = 1,
		Cable_Loss_Frequency = 2,
		RL_Distance = 3,
		SWR_Distance = 4,
		Insertion_Loss = 5,
		Insertion_Gain = 6,
		Power_Monitor = 7,
		RF_Source_Mode = 8,
		mRho_Distance = 9,
		Spectrum_Analyzer = 10,
		Transmission = 11,
		Spectrum_Analyzer_dBV = 12,
		OTDR = 13,
		RL_Distance_Time = 14,
		PIM_IM_Frequency = 15,
		DistanceToPIM = 16,
		SweepPIM = 17,
		PIM_IM_Frequency_dBm = 18,
		SweepPIM_dBm = 19,
		NoiseFloorSpektrumView = 20,
	}
	enum SerialPIMFrequencyOrder
	{
		Third = 0,
		Fifth = 1,
		Seventh = 2,
	}
	enum SerialWertReferenzMarker
	{
		Delta = 0,
		Durchschnitt = 1,
		DeltaDomain = 2,
	}
}
