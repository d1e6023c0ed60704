global using Godot;
