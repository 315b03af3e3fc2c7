namespace Calvitro.Gamma
{
    /// <summary>
    /// Rechnet einen Messpunkt (Γ) in die Anzeigeeinheit der Messart um, mit reverse = true zurück.
    /// </summary>
    public delegate double MessungUmrechnen(double wert, bool reverse, Trace trace);
}
