// Appended to every page of the object browser's info pane. ResourceManager writes each icon
// twice, N.png on white and N_2.png on the selection colour: the row under the mouse is
// highlighted and its icons are switched to the selection variant.
function setHover(row, on)
{
	row.className = on ? "hover" : "";
	var images = row.getElementsByTagName("img");
	for (var i = 0; i < images.length; i++)
	{
		var src = images[i].src;
		images[i].src = on ? src.replace(/(\d+)\.png$/, "$1_2.png") : src.replace(/_2\.png$/, ".png");
	}
}

var rows = document.getElementsByTagName("tr");
for (var r = 0; r < rows.length; r++)
{
	rows[r].onmouseover = function () { setHover(this, true); };
	rows[r].onmouseout = function () { setHover(this, false); };
}
