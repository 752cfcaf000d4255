/*
 * Places one entity of a fixed definition and configuration by replacing whatever sits at the cell
 * on its own layer.
 */
namespace PuzzleCore
{
	/// <summary>
	/// This Brush Component actually paints an Entity onto the field.
	/// </summary>
	public class BrushComponent : ABrushComponent
	{
		public string definition;
		public string configuration;

		public BrushComponent(Layer layer, string definition, string configuration, bool spawnable = false) : base(layer, spawnable)
		{
			this.definition = definition;
			this.configuration = configuration;
		}

		public override bool Paint(IntVector2 gridPosition)
		{
			ReplaceEntity(gridPosition, DefinitionPlusConfiguration);
			return true;
		}

		/// <summary>
		/// A null configuration adds nothing, so definition "A" gives "A", and with configuration
		/// "2" it gives "A2".
		/// </summary>
		public string DefinitionPlusConfiguration
		{
			get { return definition + (configuration ?? string.Empty); }
		}

		public override string ToString()
		{
			return DefinitionPlusConfiguration;
		}
	}
}
