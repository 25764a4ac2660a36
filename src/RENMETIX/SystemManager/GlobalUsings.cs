// The game's scripts use the framework's systems, events and attributes without naming its
// namespace, as the engine's project imports it for every script.
global using RENMETIX;
global using static RENMETIX.SystemManager;
