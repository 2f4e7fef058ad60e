/*
 * An override field is identified by id, transaction, screen number, program and field name.
 * Equality uses only those five members, so List.Contains and hash-based sets treat matching
 * entries as one. valueFieldId plays no part in equality or hashing.
 */
namespace WeltaRa.PlayerData
{
	public class PlaybackOverrideField
	{
		public int id;
		public string transaction;
		public int screenNumber;
		public string program;
		public string fieldName;
		public int valueFieldId;

		public PlaybackOverrideField()
		{
		}

		public PlaybackOverrideField(int id, string transaction, int screenNumber, string program, string fieldName, int valueFieldId)
		{
			this.id = id;
			this.transaction = transaction;
			this.screenNumber = screenNumber;
			this.program = program;
			this.fieldName = fieldName;
			this.valueFieldId = valueFieldId;
		}

		/// <summary>
		/// Returns false for null or for any object that is not a PlaybackOverrideField. Otherwise
		/// it compares the same five members as the typed overload.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			PlaybackOverrideField otherField = obj as PlaybackOverrideField;
			if (otherField == null)
			{
				return false;
			}
			else
			{
				return this.id == otherField.id
					&& this.transaction == otherField.transaction
					&& this.screenNumber == otherField.screenNumber
					&& this.program == otherField.program
					&& this.fieldName == otherField.fieldName;
			}
		}

		public bool Equals(PlaybackOverrideField field)
		{
			if (field == null)
			{
				return false;
			}
			return this.id == field.id
				&& this.transaction == field.transaction
				&& this.screenNumber == field.screenNumber
				&& this.program == field.program
				&& this.fieldName == field.fieldName;
		}

		public override int GetHashCode()
		{
			// Multiplies the five member hashes, so equal objects always get equal hashes.
			// int.GetHashCode returns the value itself, so an id or screenNumber of 0 makes the
			// whole hash 0. A null transaction, program or fieldName throws NullReferenceException
			// here.
			return id.GetHashCode() * transaction.GetHashCode() * screenNumber.GetHashCode() * program.GetHashCode() * fieldName.GetHashCode();
		}
	}
}
