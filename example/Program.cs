// The start: dotnet run --project example -- CELLS, then the player's actions on standard input, one a line.
Scene scene = new Scene(int.Parse(args[0]));
string line;
while((line = System.Console.ReadLine()) != null){
	string result = scene.Act(line);
	// Memory-changing actions return an empty string and print nothing.
	if(result != ""){
		System.Console.WriteLine(result);
	}
}
