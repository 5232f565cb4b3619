// Stand-in for the studio framework's Suspension: one wheel's spring.
/// <summary>
/// One wheel's suspension.
/// </summary>
public class Suspension
{
	/// <summary>Spring stiffness (newtons per metre).</summary>
	public float SpringCoeff { get; set; }

	public Suspension(float springCoeff)
	{
		SpringCoeff = springCoeff;
	}

	/// <summary>The spring as the host's inspect shows it.</summary>
	public override string ToString()
	{
		return "SpringCoeff " + SpringCoeff.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
