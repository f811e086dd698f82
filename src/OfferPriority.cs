/*
 * The priority a toast is queued with; higher shows first.
 */
public enum OfferPriority {
	NONE
}
