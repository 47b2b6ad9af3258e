/*
 * The callback that Yielder's timers run.
 */
public delegate void YielderFunc();
