using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Combinator of prescripted strategies
/// </summary>
public class PrescriptedStrategyCombinator : GeneratorStrategy
{

    public List<PrescriptedStrategy> strategies = new List<PrescriptedStrategy>();

    /// <summary>
    /// newPart is not used here
    /// </summary>
    public override void newPart() { }

    /// <summary>
    /// Add prescripted strategy
    /// </summary>
    /// <param name="strategy">Strategy to add</param>
    public void AddStategy(PrescriptedStrategy strategy)
    {
        // Reset before adding so each strategy's clock counts from the moment it joins.
        strategy.reset();
        this.strategies.Add(strategy);
    }

    /// <summary>
    /// Update strategy
    /// </summary>
    public override void StrategyUpdate()
    {
        // Strategies run side by side in list order, each on its own clock and cursor.
        foreach(PrescriptedStrategy strategy in this.strategies)
        {
            strategy.StrategyUpdate();
        }
    }
}
